using System;
using UnityEngine;

namespace DorreMex.Framework.Math
{
	/// <summary>
	/// Classe décrivant des outils pour
	///		travailler sur des tableaux à 2 dimensions => matrices.
	/// </summary>
    public class TwoDimensionalArrayTools
    {
		/// <summary>
		/// Cette énumération contient différentes méthodes
		///		pour gérer le cas où une opération de convolution
		///		est effectuée en dehors des limites d'une matrice.
		/// </summary>
		public enum ConvolutionMethod
		{
			/// <summary>
			/// La méthode de convolution renverra
			///		pour cette cellule de matrice
			///		la valeur 0.
			/// </summary>
			ZeroOutOfBounds,
		}

		/// <summary>
		/// Permet de créer une unique matrice à partir
		///		d'un produit terme à terme de deux matrices
		///		de mêmes dimensions.
		/// </summary>
		/// <param name="a1">
		/// La première matrice.
		/// </param>
		/// <param name="a2">
		/// La seconde matrice.
		/// </param>
		/// <returns>
		/// La matrice décrivant le produit terme à terme de
		///		deux matrices a1 et a2.
		/// </returns>
		public static float[,] HadamardProduct(float[,] a1, float[,] a2)
		{
			// On récupère les dimensions de la première matrice...
			int width = a1.GetLength(0);
			// Dimension 0 is treated as x (width) and dimension 1 as y (height). a2 must be at
			// least as large.
			int height = a1.GetLength(1);

			// On prépare le résultat...
			float[,] res = new float[width, height];

			// Pour chaque case des matrices...
			for(int x = 0; x < width; ++x)
			{
				for(int y = 0; y < height; ++y)
				{
					// On récupère le produit des deux matrices de ces coordonées..
					res[x, y] = a1[x, y] * a2[x, y];
				}
			}

			// On renvoie la dite matrice qui est donc le produit terme à terme de a1 et a2.
			return res;
		}

		/// <summary>
		/// Permet de diviser chaque case d'une matrice
		///		par une valeur précisée.
		/// </summary>
		/// <param name="a">
		/// La matrice source qui sera modifiée par
		///		cette opération.
		/// </param>
		/// <param name="f">
		/// La valeur à diviser.
		/// </param>
		public static void DivideInPlace(ref float[,] a, float f)
		{
			// A zero divisor only logs an error and leaves the array unchanged.
			if (f != 0)
			{
				// On récupère les dimensions de la matrice...
				int width = a.GetLength(0);
				int height = a.GetLength(1);

				// Pour chaque case de la matrice...
				for (int x = 0; x < width; ++x)
				{
					for (int y = 0; y < height; ++y)
					{
						// On modifie la case de la valeur voulue.
						a[x, y] /= f;
					}
				}
			}
            else
            {
				Debug.LogError("Dividing by 0");
            }
		}

		/// <summary>
		/// Permet de multiplier chaque case d'une matrice
		///		par une valeur précisée.
		/// </summary>
		/// <param name="a">
		/// La matrice source qui sera modifiée par
		///		cette opération.
		/// </param>
		/// <param name="f">
		/// La valeur à multiplier.
		/// </param>
		public static void MultiplyInPlace(ref float[,] a, float f)
		{
			// Pour chaque case de la matrice...
			for (int x = 0; x < a.GetLength(0); ++x)
			{
				for (int y = 0; y < a.GetLength(1); ++y)
				{
					// On modifie la case de la valeur voulue.
					a[x, y] *= f;
				}
			}
		}

		/// <summary>
		/// Permet de remplir chaque case d'une matrice
		///		par une valeur choisie.
		/// </summary>
		/// <param name="a">
		/// La matrice à remplir.
		/// </param>
		/// <param name="value">
		/// La valeur choisie.
		/// </param>
		public static void Fill(ref float[,] a, float value)
		{
			// On récupère les dimensions de la matrice...
			int width = a.GetLength(0);
			int height = a.GetLength(1);

			// Pour chaque case de la matrice...
			for (int x = 0; x < width; ++x)
			{
				for (int y = 0; y < height; ++y)
				{
					// On modifie la case de la valeur voulue.
					a[x, y] = value;
				}
			}
		}

		/// <summary>
		/// Permet de calculer la somme des cases d'une matrice.
		/// </summary>
		/// <param name="a">
		/// La matrice.
		/// </param>
		/// <returns>
		/// La somme des valeurs des cases de la matrice.
		/// </returns>
		public static float Sum(float[,] a)
		{
			float sum = 0.0f;

			// On récupère les dimensions de la matrice...
			int width = a.GetLength(0);
			int height = a.GetLength(1);

			// Pour chaque case de la matrice...
			for (int x = 0; x < width; ++x)
			{
				for (int y = 0; y < height; ++y)
				{
					// On ajoute la valeur de la case à la somme totale.
					sum += a[x, y];
				}
			}

			// On renvoie la somme totalle.
			return sum;
		}

		/// <summary>
		/// Permet de normaliser une matrice et de placer le
		///		résultat dans la matrice donnée.
		/// La normalisation divise chaque valeur de la matrice
		///		par la norme Euclidienne de celle-ci.
		/// </summary>
		/// <param name="a">
		/// La matrice première à normaliser.
		/// </param>
		/// <param name="res">
		/// La matrice seconde dans laquelle mettre les valeurs normalisée.
		/// </param>
		public static void Normalize(float[,] a, ref float[,] res)
		{
			float sum = 0.0f;

			// On récupère les dimensions de la matrice...
			int width = a.GetLength(0);
			int height = a.GetLength(1);

			// Pour chaque case de la matrice...
			for (int x = 0; x < width; ++x)
			{
				for (int y = 0; y < height; ++y)
				{
					// On ajoute la valeur de la case à la somme totale.
					sum += a[x, y] * a[x, y];
				}
			}

			// Euclidean (Frobenius) norm. Example: [[3,4]] gives 5, so the result is [[0.6,0.8]].
			sum = Mathf.Sqrt(sum);

			// Pour chaque case de la matrice...
			for (int x = 0; x < width; ++x)
			{
				// An all-zero input gives a norm of 0, and every result cell becomes NaN. res must
				// be at least as large as a.
				for (int y = 0; y < height; ++y)
				{
					// On divise la valeur de la case par la norme.
					res[x, y] = a[x, y] / sum;
				}
			}
		}

		/// <summary>
		/// Permet de calculer la norme Euclidienne d'une matrice.
		/// </summary>
		/// <param name="a">
		/// La matrice.
		/// </param>
		/// <returns>
		/// La norme de la matrice.
		/// </returns>
		public static float Norm(float[,] a)
		{
			float sum = 0.0f;

			// On récupère les dimensions de la matrice...
			int width = a.GetLength(0);
			int height = a.GetLength(1);

			// Pour chaque case de la matrice...
			for (int x = 0; x < width; ++x)
			{
				for (int y = 0; y < height; ++y)
				{
					// On ajoute la valeur de la case à la somme totale.
					sum += a[x, y] * a[x, y];
				}
			}

            return Mathf.Sqrt(sum);
		}

		/// <summary>
		/// Permet de recupérer une fenêtre dont
		///		le centre est placé en un point précis de
		///		la matrice.
		/// </summary>
		/// <param name="a">
		/// La matrice.
		/// </param>
		/// <param name="windowWidth">
		/// La largeur de la fenêtre à récupérer.
		/// </param>
		/// <param name="windowHeight">
		/// La hauteur de la fenêtre à récupérer.
		/// </param>
		/// <param name="x">
		/// Le point d'abcisse où sera le centre de la fenêtre à récupérer.
		/// </param>
		/// <param name="y">
		/// Le point d'ordonée où sera le centre de la fenêtre à récupérer.
		/// </param>
		/// <returns>
		/// La fenêtre souhaitée.
		/// </returns>
		public static float[,] ComputeWindowCenteredAtPoint(float[,] a, int windowWidth, int windowHeight, int x, int y)
		{
			// On calcule le distance chemin faisant à parcourir sur les axes
			//		à partir du centre.
			// => On divise la longueur et la largeur par deux
			//		afin d'obtenir la distance jusqu'au "milieu" de la fenêtre.
			int xOffset = Mathf.FloorToInt(windowWidth / 2);
			// Integer division already floors. Window sizes are meant to be odd: width 3 gives
			// offset 1 and i runs from -1 to 1. Nothing here checks bounds; IsPointInsideEnough
			// tests this ahead of time.
			int yOffset = Mathf.FloorToInt(windowHeight / 2);

			// On crée la fenetre que l'on va retourner...
			float[,] window = new float[windowWidth, windowHeight];

			// Pour chaque case de la fenêtre...
			for(int i = -xOffset; i <= xOffset; ++i)
			{
				for (int j = -yOffset; j <= yOffset; ++j)
				{
					// On stock la valeur dans la matrice à l'indice correspondant
					//		de la matrice.
					// => Ex: pour un point (x=10,y=15), avec une fenêtre de 3x3,
					//			si je dois remplir la case (i=-1,j=1) de la matrice,
					//			je vais chercher la valeur de la case (x=9,y=16)
					//			de la matrice d'origine.
					window[i + xOffset, j + yOffset] = a[x + i, y + j];
				}
			}

			// On renvoie la fenêtre souhaitée.
			return window;
		}

		/// <summary>
		/// Permet de modifier une partie d'une matrice en
		///		prenant en compte la dimension d'une matrice,
		///		le point où devra être placé le centre de la matrice
		///		passée en paramètre et les valeurs de cette même matrice.
		/// </summary>
		/// <param name="a">
		/// La matrice qui sera modifiée.
		/// </param>
		/// <param name="window">
		/// La matrice contenant les nouvelles valeurs.
		/// </param>
		/// <param name="x">
		/// Le point d'abcisse où devra se situer le centre de la matrice passée en paramètre.
		/// </param>
		/// <param name="y">
		/// Le point d'ordonnée où devra se situer le centre de la matrice passée en paramètre.
		/// </param>
		public static void SetWindowValuesCenteredAtPoint(ref float[,] a, float[,] window, int x, int y)
		{
			// On calcul le milieu de la fenêtre...
			// => Pour remplir la matrice a, il faut que l'on puisse calculer
			//		l'offset par rapport au point centrale.
			int xOffset = Mathf.FloorToInt(window.GetLength(0) / 2);
			// Same rule as ComputeWindowCenteredAtPoint: odd window sizes. The whole window must
			// fit inside a around (x, y).
			int yOffset = Mathf.FloorToInt(window.GetLength(1) / 2);

			// Pour chaque case de la matrice...
			for (int i = -xOffset; i <= xOffset; ++i)
			{
				for (int j = -yOffset; j <= yOffset; ++j)
				{
					// On stock la valeur dans la matrice à l'indice correspondant
					//		de la matrice.
					// => Ex: pour un point (x=10,y=15), avec une fenêtre de 3x3,
					//			si je dois remplir la case (i=-1,j=1) de la matrice a,
					//			je vais chercher la valeur de la case (i+1,j+1) de la
					//			matrice window.
					a[x + i, y + j] = window[i + xOffset, j + yOffset];
				}
			}
		}

		/// <summary>
		/// Permet de savoir si un point est assez loin
		///		des limites d'une matrice afin de pouvoir
		///		accéder à toute une zone autour du point.
		/// </summary>
		/// <param name="a">
		/// La matrice.
		/// </param>
		/// <param name="x">
		/// Le point d'abcisse.
		/// </param>
		/// <param name="y">
		/// Le point d'ordonnée.
		/// </param>
		/// <param name="xDistance">
		/// La distance minimale à laquelle se trouver du bord horizontal.
		/// </param>
		/// <param name="yDistance">
		/// La distance minimale à laquelle se trouver du bord vertical.
		/// </param>
		/// <returns>
		/// Vrai si toutes les conditions sont remplies et qu'il est possible
		///		d'accèder à toute une zone de matrice autour d'un point de la matrice.
		/// </returns>
		public static bool IsPointInsideEnough(float[,] a, int x, int y, int xDistance, int yDistance)
		{
			// True when x is in [xDistance, width - xDistance - 1]. Example: width 5 with distance
			// 1 allows x from 1 to 3.
			return x > xDistance - 1 && x < a.GetLength(0) - xDistance && y > yDistance - 1 && y < a.GetLength(1) - yDistance;
		}

		/// <summary>
		/// Permet de renvoyer la valeur résultant du produit de convolution
		///		d'une case d'une matrice.
		/// </summary>
		/// <param name="a">
		/// La matrice.
		/// </param>
		/// <param name="kernel">
		/// La matrice du noyau (pour permettre la convolution).
		/// </param>
		/// <param name="method">
		/// La méthode de gestion des cas de débordement.
		/// </param>
		/// <param name="x">
		/// La case d'abcisse de la matrice à convoluer.
		/// </param>
		/// <param name="y">
		/// La case d'ordonnée de la matrice à convoluer.
		/// </param>
		/// <returns>
		/// La valeur du produit de convolution de la case d'une matrice par le noyau.
		/// </returns>
        public static float Convolute(float[,] a, float[,] kernel, ConvolutionMethod method, int x, int y)
        {
			float res = 0;
			// On calcul le milieu du noyau...
			// => Pour calculer le produit de convolution d'une case,
			//		il faut pouvoir connaître sur la matrice toute une
			//		zone correspondant au noyau centrée sur la case
			//		sélectionnée (x,y).
			int xOffset = Mathf.FloorToInt(kernel.GetLength(0) / 2);
			int yOffset = Mathf.FloorToInt(kernel.GetLength(1) / 2);

			if (method == ConvolutionMethod.ZeroOutOfBounds)
			{
				// A cell whose kernel window would pass any edge returns 0 as a whole, not a
				// partial sum. Example: a 5x5 array with a 3x3 kernel computes only x and y in
				// 1..3.
				if (x > xOffset - 1 && y > yOffset - 1
					&& x < a.GetLength(0) - xOffset && y < a.GetLength(1) - yOffset)
				{
					// Pour chaque case du noyau...
					for (int i = -xOffset; i <= xOffset; ++i)
					{
						for (int j = -yOffset; j <= yOffset; ++j)
						{

							// On calcul le produit de la case du noyau par la case de la zone de la matrice...
							res += a[x + i, y + j] * kernel[i + xOffset, j + yOffset];
						}
					}
				}
			}
			// On renvoie la valeur obtenue.
			return res;
		}

		/// <summary>
		/// Permet de calculer le produit de convolution d'une matrice par un noyau
		///		donné et de place le résultat dans une troisième matrice.
		/// </summary>
		/// <param name="a">
		/// La matrice source.
		/// </param>
		/// <param name="kernel">
		/// Le noyau par lequel on va convoluer la matrice source.
		/// </param>
		/// <param name="method">
		/// La méthode de gestion des débordements de la matrice.
		/// </param>
		/// <param name="res">
		/// La matrice de résultat dans laquelle mettre le résultat de
		///		la convolution de la matrice source.
		/// </param>
        public static void Convolute(float[,] a, float[,] kernel, ConvolutionMethod method, ref float[,] res)
        {
			// On récupère les dimensions de la matrice...
			int width = a.GetLength(0);
			int height = a.GetLength(1);

			// Pour chaque case de la matrice...
			for (int x = 0; x < width; ++x)
			{
				for (int y = 0; y < height; ++y)
				{
					// On calcul le produit de convolution de la matrice source
					//		basé sur les coordonnées de la case souhaitée (x,y)
					//		par le "noyau" donné en paramètre.
					res[x, y] = Convolute(a, kernel, method, x, y);
				}
			}
		}

		/// <summary>
		/// Permet de savoir si une matrice est carrée.
		/// </summary>
		/// <param name="a">
		/// La matrice source.
		/// </param>
		/// <returns>
		/// Vraie si la matrice est carrée.
		/// </returns>
		public static bool IsSquare(float[,] a)
		{
			return a.GetLength(0) == a.GetLength(1);
		}

		/// <summary>
		/// Permet de calculer la matrice transposée.
		/// </summary>
		/// <param name="a">
		/// La matrice source.
		/// </param>
		/// <returns>
		/// La matrice source transposée.
		/// </returns>
		public static float[,] Transpose(float[,] a)
		{
			int sourceWidth = a.GetLength(0);
			int sourceHeight = a.GetLength(1);
			// Result size is swapped: a 2x3 source gives 3x2.
			float[,] res = new float[sourceHeight, sourceWidth];

			// Pour chaque case x de la matrice résultat...
			for(int x = 0; x < sourceHeight; ++x)
			{
				// Pour chaque case y de la matrice résultat...
				for (int y = 0; y < sourceWidth; ++y)
				{
					// On inverse les coordonnées lorsque l'on place
					//		la case (y,x) de la matrice source
					//		dans la matrice résultat (transposée).
					res[x, y] = a[y, x];
				}
			}

			// On retourne la matrice résultat.
			return res;
		}
	}
}
