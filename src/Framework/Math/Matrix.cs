using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorreMex.Framework.Math
{
	/// <summary>
	/// Dense float matrix stored row-major as [row, column]. Operators never check that sizes
	/// match, so callers must pass compatible shapes.
	/// </summary>
	[System.Serializable]
	public class Matrix
	{
		protected float[,] m_MatrixValues;
		protected int m_RowCount, m_ColumnCount;





		/// <summary>
		/// Creates a zero rowsxcolumns matrix
		/// </summary>
		public Matrix(int rows, int columns)
		{
			// RowCount and ColumnCount are cached here. Every loop in this class uses them rather
			// than the array's own lengths.
			m_MatrixValues = new float[rows, columns];
			m_RowCount = rows;
			m_ColumnCount = columns;
		}

		/// <summary>
		/// Creates a zero sizexsize matrix
		/// </summary>
		public Matrix( int size)
			: this(size, size)
		{
		}





		/// <summary>
		/// Creates a flat matrix with the defined value
		/// </summary>
		public Matrix(int rows, int columns, float value)
			: this(rows, columns)
		{
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
					m_MatrixValues[i, j] = value;
				}
			}
		}

		/// <summary>
		/// Creates a flat matrix with the defined value
		/// </summary>
		public Matrix(int size, float value)
			: this(size, size, value)
		{
		}





		/// <summary>
		/// Creates a matrix with the defined values
		/// </summary>
		public Matrix(int rows, int columns, float[,] values)
			: this(rows, columns)
		{
			// The caller's array is kept by reference, not copied, so later writes through either
			// side are seen by both. The stored counts are not checked against the array's real
			// size.
			m_MatrixValues = values;
		}

		/// <summary>
		/// Creates a matrix with the defined values
		/// </summary>
		public Matrix(int size, float[,] values)
			: this(size, size, values)
		{
		}





		/// <summary>
		/// Copy constructor
		/// </summary>
		public Matrix(Matrix m)
			: this(m.RowCount, m.ColumnCount)
		{
			// Array.Copy works over the flat length of a 2-D array. A 2x3 source copies 6 values
			// into the same row-major order.
			Array.Copy(m.m_MatrixValues, 0, m_MatrixValues, 0, m_MatrixValues.Length);
		}










		// Retourne le nombre de rows de la matrice
		public int RowCount
		{
			get { return m_RowCount; }
		}
		// Retourne le nombre de columns de la matrice
		public int ColumnCount
		{
			get { return m_ColumnCount; }
		}


		// Retourne la valeur ij de la matrice
		public float this[int i, int j]
		{
			get { return m_MatrixValues[i, j]; }
			set { m_MatrixValues[i, j] = value; }
		}

		/// <summary>
		/// Out-of-range indices return 0 instead of throwing, so neighbour lookups can run past the
		/// edges.
		/// </summary>
		public float GetClampedValue(int i, int j)
		{
			if(i >= 0 && i < m_RowCount && j >= 0 && j < m_ColumnCount)
			{
				return this[i,j];
			}
			else
			{
				return 0;
			}
		}

		// Retourne le rowième vecteur ligne de la matrice
		public float[] GetRow(int i)
		{
			// Returns a fresh copy of the row, so writing to it leaves the matrix unchanged.
			float[] arr = new float[m_ColumnCount];
			for (int j = 0; j < m_ColumnCount; j++)
			{
				arr[j] = m_MatrixValues[i, j];
			}
			return arr;
		}

		// Retourne le columnsième vecteur column de la matrice
		public float[] GetColumn(int j)
		{
			float[] arr = new float[m_RowCount];
			for (int i = 0; i < m_RowCount; i++)
			{
				arr[i] = m_MatrixValues[i, j];
			}
			return arr;
		}

		public float[,] GetArray()
		{
			// Returns the live backing array, not a copy, so edits change this matrix.
			return m_MatrixValues;
		}









		// Opérateur +
		public static Matrix operator +(Matrix m1, Matrix m2)
		{
			// Result takes m1's size. m2 must be at least that large in both directions, or
			// indexing throws.
			Matrix res = new Matrix(m1.RowCount, m1.ColumnCount);
			for (int i = 0; i < m1.RowCount; i++)
			{
				for (int j = 0; j < m1.ColumnCount; j++)
				{
					res[i, j] = m1[i, j] + m2[i, j];
				}
			}
			return res;
		}

		// Opérateur -
		public static Matrix operator -(Matrix m1, Matrix m2)
		{
			Matrix res = new Matrix(m1.RowCount, m1.ColumnCount);
			for (int i = 0; i < m1.RowCount; i++)
			{
				for (int j = 0; j < m1.ColumnCount; j++)
				{
					res[i, j] = m1[i, j] - m2[i, j];
				}
			}
			return res;
		}

		// Opérateur *
		public static Matrix operator *(Matrix m1, Matrix m2)
		{
			// An (r x n) times (n x c) product gives r x c. Example: 2x3 * 3x4 gives 2x4 with 3
			// terms per cell.
			Matrix res = new Matrix(m1.RowCount, m2.ColumnCount);
			for (int i = 0; i < res.RowCount; i++)
			{
				for (int j = 0; j < res.ColumnCount; j++)
				{
					float sum = 0;
					for (int k = 0; k < m1.ColumnCount; k++) // car k = m1.columns = m2.rows
					{
						sum += m1[i, k] * m2[k, j];
					}
					res[i, j] = sum;
				}
			}
			return res;
		}

		// Opérateur * avec un float
		public static Matrix operator *(Matrix m, float f)
		{
			Matrix res = new Matrix(m.RowCount, m.ColumnCount);
			for (int i = 0; i < m.RowCount; i++)
			{
				for (int j = 0; j < m.ColumnCount; j++)
				{
					res[i, j] = m[i, j] * f;
				}
			}
			return res;
		}

		// Opérateur / avec un float
		public static Matrix operator /(Matrix m, float f)
		{
			Matrix res = new Matrix(m.RowCount, m.ColumnCount);
			for (int i = 0; i < m.RowCount; i++)
			{
				for (int j = 0; j < m.ColumnCount; j++)
				{
					// Dividing by zero is not caught. It gives infinities or NaN under float
					// rules.
					res[i, j] = m[i, j] / f;
				}
			}
			return res;
		}

		public void DivideInPlace(float f)
		{
			for (int i = 0; i < m_RowCount; i++)
			{
				for (int j = 0; j < m_ColumnCount; j++)
				{
					m_MatrixValues[i, j] /= f;
				}
			}
		}
		public void DivideRowInPlace(int rowIndex, float f)
		{
			for (int j = 0; j < m_ColumnCount; j++)
			{
				m_MatrixValues[rowIndex, j] /= f;
			}
		}
		public void SwapRowsInPlace(int rowIndex1, int rowIndex2)
		{
			for (int j = 0; j < m_ColumnCount; j++)
			{
				float tmp = m_MatrixValues[rowIndex1, j];
				m_MatrixValues[rowIndex1, j] = m_MatrixValues[rowIndex2, j];
				m_MatrixValues[rowIndex2, j] = tmp;
			}
		}
		public void SubstractRowInPlace(int rowDestinationIndex, int rowSourceIndex, float factor)
		{
			for (int j = 0; j < m_ColumnCount; j++)
			{
				// Row(dest) -= factor * Row(source). This is the elimination step used by
				// ApplyGaussianElimination.
				m_MatrixValues[rowDestinationIndex, j] -= (m_MatrixValues[rowSourceIndex, j] * factor);
			}
		}


		// Trace de la matrice (somme de sa diagonale)
		public float Trace()
		{
			float sum = 0;

			for (int i = 0; i < m_RowCount && i < m_ColumnCount; i++)
			{
				sum += m_MatrixValues[i, i];
			}

			return sum;
		}

		// Déterminant de la matrice
		public virtual float Determinant()
		{
			// Only the row count selects the formula. Any other size throws
			// NotImplementedException.
			if (m_RowCount == 2)
			{
				return Matrix2.Determinant(this);
			}
			else if (m_RowCount == 3)
			{
				return Matrix3.Determinant(this);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		// Valeurs propres de la matrice
		public virtual float[] EigenValues()
		{
			if (m_RowCount == 2 && m_ColumnCount == 2)
			{
				return Matrix2.EigenValues(this);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		// Matrice inverse
		public void Inverse(out Matrix m)
		{
			// A singular 2x2 or 3x3 matrix makes m null rather than throwing.
			if (m_RowCount == 2)
			{
				m = Matrix2.Inverse(this);
			}
			else if (m_RowCount == 3)
			{
				m = Matrix3.Inverse(this);
			}
			else
			{
				throw new NotImplementedException();
			}
		}
		
		// Transposée
		public Matrix Transpose()
		{
			Matrix res = new Matrix(m_ColumnCount, m_RowCount);
			for(int i = 0; i < m_RowCount; i++)
			{
				for(int j = 0; j < m_ColumnCount; j++)
				{
					res[j, i] = m_MatrixValues[i, j];
				}
			}
			return res;
		}

		/// <summary>
		/// Reduces this matrix in place to reduced row-echelon form with partial pivoting. For each
		/// pivot it records the column index and the pivot's value before scaling. Example:
		/// [[2,4],[1,3]] gives pivots at columns 0 and 1 with values 2 and 1. The matrix ends as
		/// the identity.
		/// </summary>
		public void ApplyGaussianElimination(out List<int> pivotIndices, out List<float> pivotValues)
		{
			int currentRowIndex = -1;
			pivotIndices = new List<int>();
			pivotValues = new List<float>();

			// currentRowIndex is the last row already holding a pivot. It starts at -1 so the
			// first pivot lands on row 0. The loop stops once every row has one.
			for(int j = 0; j < m_ColumnCount && currentRowIndex < m_RowCount-1; j++)
			{
				float maxAbsInColumn = Single.NegativeInfinity;
				int rowIndexOfMaxAbsInColumn = 0;


				// On recherche la ligne d'index minimal dont la valeur dans la colonne j est de valeur absolue maximale
				for(int i = currentRowIndex + 1; i < m_RowCount; i++)
				{
					// Strict '>' keeps the lowest row index on ties. Starting from
					// NegativeInfinity means the first candidate row is always taken.
					if(Mathf.Abs(m_MatrixValues[i, j]) > maxAbsInColumn)
					{
						maxAbsInColumn = Mathf.Abs(m_MatrixValues[i, j]);
						rowIndexOfMaxAbsInColumn = i;
					}
				}

				// Si le pivot n'est pas nul (i.e. le maxAbsInColumn est différent de 0)
				if(m_MatrixValues[rowIndexOfMaxAbsInColumn, j] != 0)
				{
					currentRowIndex++; // On passe à la ligne suivante (le premier "pivot" sera sur 0)

					// Pivot
					pivotIndices.Add(j);
					pivotValues.Add(m_MatrixValues[rowIndexOfMaxAbsInColumn, j]); // On sauvegarde la valeur du pivot

					// The row is scaled before the swap, so the pivot row reaches currentRowIndex
					// already normalised to 1 in column j.
					DivideRowInPlace(rowIndexOfMaxAbsInColumn, m_MatrixValues[rowIndexOfMaxAbsInColumn, j]); // On divise la ligne par la valeur du pivot

					if (rowIndexOfMaxAbsInColumn != currentRowIndex)
					{
						SwapRowsInPlace(rowIndexOfMaxAbsInColumn, currentRowIndex); // On échange les 2 lignes
					}
					
					for (int i = 0; i < m_RowCount; i++) // On met à zéro tous les termes de la colonne (sauf celui sur la ligne du pivot)
					{
						if (i != currentRowIndex)
						{
							// Since the pivot row holds 1 in column j, subtracting it times m[i,j]
							// zeroes that entry. The factor is read before the row changes.
							SubstractRowInPlace(i, currentRowIndex, m_MatrixValues[i, j]);
						}
					}
				}
			}
		}
		

		


		public override string ToString()
		{
			string res = "Matrix(" + m_RowCount + "," + m_ColumnCount + ")" + "\n";

			for (int i = 0; i < m_RowCount; i++)
			{
				res += "(";
				for (int j = 0; j < m_ColumnCount; j++)
				{
					res += m_MatrixValues[i, j] + ",";
				}
				res += ")\n";
			}

			return res;
		}
		
		private bool IsSquare()
		{
			return m_RowCount == m_ColumnCount;
		}
	}
}
