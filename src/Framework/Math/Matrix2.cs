/*
 * Fixes the general matrix at 2x2 and adds a closed-form determinant, inverse and eigenvalues,
 * plus multiplication by a Vector2. The static helpers accept any Matrix, which is how the base
 * class's Determinant, EigenValues and Inverse reach them for 2-row input.
 */
using System;
using UnityEngine;

namespace DorreMex.Framework.Math
{
    public class Matrix2 : Matrix
    {
		public Matrix2()
			: base(2)
		{

		}

		public Matrix2(float value)
			: base(2, 2, value)
		{
		}

		/// <summary>
		/// The array is stored by reference, not copied, so later writes to it show up in the
		/// matrix.
		/// </summary>
		public Matrix2(float[,] values)
			: base(2, 2, values)
		{
		}

		public override float Determinant()
		{
			return Determinant(this);
		}

		public override float[] EigenValues()
		{
			return EigenValues(this);
		}
		
		public void Inverse(out Matrix2 m)
		{
			m = Inverse(this);
		}

		public static readonly Matrix2 zero = new Matrix2(0);
		public static readonly Matrix2 identity = new Matrix2(new float[2, 2] { { 1, 0 }, { 0, 1 } });

		public static Vector2 operator *(Matrix2 m, Vector2 v)
		{
			return new Vector2(m[0, 0] * v.x + m[0, 1] * v.y, m[1, 0] * v.x + m[1, 1] * v.y);
		}


		// Valeurs propres de la matrice
		public static float[] EigenValues(Matrix m)
		{
			float a = m[0, 0];
			float b = m[0, 1];
			float c = m[1, 0];
			float d = m[1, 1];

			float[] charPoly = { 1, -a - d, a * d - b * c }; // equation: x2 - (a + d)x + (ad - bc)
			float[] roots;
			EquationSolver.SolveSecondDegree(charPoly, out roots);
			return roots;
		}

		// Détermminant
		public static float Determinant(Matrix m)
		{
			return m[0, 0] * m[1, 1] - m[0, 1] * m[1, 0];
		}

		// Matrice inverse
		public static Matrix2 Inverse(Matrix m)
		{
			// This calls the virtual Determinant, so a plain 2-row Matrix lands back in the static
			// formula. Example: [[4,7],[2,6]] has a determinant of 10 and the inverse
			// [[0.6,-0.7],[-0.2,0.4]]. A zero determinant returns null.
			float det = m.Determinant();
			if (det != 0)
			{
				float[,] tmp = { { m[1, 1] / det, -m[0, 1] / det }, { -m[1, 0] / det, m[0, 0] / det } };
				Matrix2 invm = new Matrix2(tmp);
				return invm;
			}
			else
			{
				return null;
			}
		}
    }
}
