/*
 * Specializes the general matrix at 3x3 with a closed-form determinant and inverse, Vector3 and
 * homogeneous 2D point transforms, and conversion between rotation matrices and Euler angle
 * triples. It also produces text output, including C# source that rebuilds the matrix. The
 * arithmetic operators defer to the base operators and copy each result into a new Matrix3. The
 * static Determinant and Inverse accept any Matrix, which is how the base class reaches them for
 * 3-row input.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace DorreMex.Framework.Math
{
    public class Matrix3 : Matrix
    {

		public Matrix3()
			: base(3)
		{

		}

		public Matrix3(float value)
			: base(3, 3, value)
		{
		}

		public Matrix3(float[,] values)
			: base(3, 3, values)
		{
		}

		/// <summary>
		/// Copies only the top-left 3x3 block, so the source needs at least three rows and three
		/// columns, and anything beyond that block is dropped.
		/// </summary>
		public Matrix3(Matrix m)
			: base(3) // On crée une matrice de 3 lignes, 3 colonnes
		{
			for(int i = 0; i < 3; i++)
			{
				for(int j = 0; j < 3; j++)
				{
					m_MatrixValues[i, j] = m[i, j];
				}
			}
		}



		public override float Determinant()
		{
			return Determinant(this);
		}
		
		public void Inverse(out Matrix3 m)
		{
			m = Inverse(this);
		}


		public static readonly Matrix3 zero = new Matrix3(0);
		public static readonly Matrix3 identity = new Matrix3(new float[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } });


		public static Vector3 operator *(Matrix3 m, Vector3 v)
		{
			return new Vector3(
				m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z,
				m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z,
				m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z);
		}


		public static Matrix3 operator-(Matrix3 a, Matrix3 b)
		{
			// The base operator builds a general Matrix sized from the operands, and this
			// constructor copies its values into a fresh 3x3.
			return new Matrix3((Matrix)a-(Matrix)b);
		}
		public static Matrix3 operator +(Matrix3 a, Matrix3 b)
		{
			return new Matrix3((Matrix)a + (Matrix)b);
		}
		public static Matrix3 operator *(Matrix3 a, Matrix3 b)
		{
			return new Matrix3((Matrix)a * (Matrix)b);
		}
		public static Matrix3 operator *(Matrix3 m, float f)
		{
			return new Matrix3((Matrix)m*f);
		}
		public static Matrix3 operator /(Matrix3 m, float f)
		{
			return new Matrix3((Matrix)m / f);
		}

		



		public static float Determinant(Matrix m)
		{
			float a, b, c, d, e, f, g, h, i;
			a = m[0, 0];
			b = m[0, 1];
			c = m[0, 2];
			d = m[1, 0];
			e = m[1, 1];
			f = m[1, 2];
			g = m[2, 0];
			h = m[2, 1];
			i = m[2, 2];

			return a * e * i + b * f * g + c * d * h - c * e * g - f * h * a - i * b * d; // Formule de CROSS
		}

		// Matrice inverse
		public static Matrix3 Inverse(Matrix m)
		{
			// Builds the adjugate divided by the determinant and returns null when the determinant
			// is zero. Example: a diagonal of 2s has a determinant of 8 and diagonal cofactors of
			// 4, so the inverse is a diagonal of 0.5.
			float det = m.Determinant();
			if (det != 0)
			{
				float a, b, c, d, e, f, g, h, i;
				a = m[0, 0];
				b = m[0, 1];
				c = m[0, 2];
				d = m[1, 0];
				e = m[1, 1];
				f = m[1, 2];
				g = m[2, 0];
				h = m[2, 1];
				i = m[2, 2];

				float[,] invM = {
					{ (e*i-f*h) / det, (c*h-b*i) / det, (b*f-c*e) / det },
					{ (f*g-d*i) / det, (a*i-c*g) / det, (c*d-a*f) / det },
					{ (d*h-e*g) / det, (g*b-a*h) / det, (a*e-b*d) / det }
				};
				Matrix3 invm = new Matrix3(invM);
				return invm;
			}
			else
			{
				return null;
			}
		}



		public List<Vector2> TransformPoints(List<Vector2> points, float z = 1.0f)
		{
			var res = new List<Vector2>(points.Count);
			for(int i = 0; i < points.Count; i++)
			{
				res.Add(TransformPoint(points[i], z));
			}
			return res;
		}

		public Vector2 TransformPoint(Vector2 point, float z = 1.0f)
		{
			// Treats the point as homogeneous (x, y, z) and divides by the transformed z. Example:
			// rows (1,0,3), (0,1,4), (0,0,1) map (1,2) to (4,6,1) and so to (4,6). A transformed z
			// of 0 yields infinities or NaN.
			Vector3 v = new Vector3(point.x, point.y, z);
			v = this*v;
			return new Vector2(v.x/v.z, v.y/v.z);
		}

		/// <summary>
		/// Retourne un composant sur deux : le premier contient la PITCH maximale (entre -90 et +90 deg), l'autre contient la PITCH minimale (entre -180 et +180 deg)
		/// </summary>
		public Vector3[] GetEulerAnglesRad()
		{
			// Asin limits theta to [-π/2, π/2]. theta2 = π - theta is the other angle with the
			// same sine and gives the second returned solution.
			float theta = -Mathf.Asin(m_MatrixValues[2, 0]);
			float theta2 = Mathf.PI - theta;

			// Both solutions divide by cos(theta), which for theta2 is the same value with its
			// sign flipped. When it is exactly zero, nothing is computed and the method throws.
			if (Mathf.Cos(theta) != 0)
			{
				// Checked against CreateFromEulerAnglesRad, y comes from row 2 and recovers the
				// angle passed there as psi. z comes from column 0 and recovers the angle passed
				// as phi.
				float phi = Mathf.Atan2(m_MatrixValues[2, 1] / Mathf.Cos(theta), m_MatrixValues[2, 2] / Mathf.Cos(theta));
				float phi2 = Mathf.Atan2(m_MatrixValues[2, 1] / Mathf.Cos(theta2), m_MatrixValues[2, 2] / Mathf.Cos(theta2));
				float psi = Mathf.Atan2(m_MatrixValues[1, 0] / Mathf.Cos(theta), m_MatrixValues[0, 0] / Mathf.Cos(theta));
				float psi2 = Mathf.Atan2(m_MatrixValues[1, 0] / Mathf.Cos(theta2), m_MatrixValues[0, 0] / Mathf.Cos(theta2));

				Vector3[] res = { new Vector3(theta, phi, psi), new Vector3(theta2, phi2, psi2) };
				return res;
			}
			else
			{
				throw new NotImplementedException("Nope");
			}

		}

		public Vector3[] GetEulerAnglesDeg()
		{
			Vector3[] res = GetEulerAnglesRad();
			for(int i = 0; i < res.Length; i++)
				res[i] = Mathf.Rad2Deg * res[i];
			return res;
		}

		public Vector3 GetEulerAnglesRadMaxPitch()
		{
			Vector3[] val = GetEulerAnglesRad();
			if (Mathf.Abs(val[0].y) <= Mathf.PI / 2)
			{
				return val[0];
			}
			else
			{
				return val[1];
			}
		}
		public Vector3 GetEulerAnglesDegMaxPitch()
		{
			Vector3[] val = GetEulerAnglesDeg();
			if (Mathf.Abs(val[0].y) <= 90)
			{
				return val[0];
			}
			else
			{
				return val[1];
			}
		}










		
		public static Matrix3 CreateFromEulerAnglesDeg(float theta, float psi, float phi)
		{
			float piOver180 = Mathf.PI / 180;
			// All three angles are converted before the call and passed on in the same parameter
			// order (theta, psi, phi).
			theta *= piOver180;
			phi *= piOver180;
			psi *= piOver180;
			return CreateFromEulerAnglesRad(theta, psi, phi);
		}

		/// <summary>
		/// Les angles sont en RADIANS
		/// </summary>
		public static Matrix3 CreateFromEulerAnglesRad(float theta, float psi, float phi)
		{
			// with cosh, cosb, cosu, sinh, sinb, sinu
			float ch = Mathf.Cos(theta);
			float cb = Mathf.Cos(phi);
			float cu = Mathf.Cos(psi);
			float sh = Mathf.Sin(theta);
			float sb = Mathf.Sin(phi);
			float su = Mathf.Sin(psi);

			// Row 2 is (-sin theta, sin psi·cos theta, cos psi·cos theta), which is what
			// GetEulerAnglesRad reads back.
			Matrix3 res = new Matrix3(new float[3, 3] { { ch * cb, su * sh * cb - cu * sb, cu * sh * cb + su* sb }, { ch * sb, su * sh * sb + cu * cb, cu * sh * sb - su * cb }, { -sh, su * ch, cu * ch }});
			return res;
		}

		public override string ToString()
		{
			var m = m_MatrixValues;
			return string.Format("{0:0.##},{1:0.##},{2:0.##}" + "\n" + "{3:0.##},{4:0.##},{5:0.##}" + "\n" + "{6:0.##},{7:0.##},{8:0.##}", m[0, 0], m[0, 1], m[0, 2], m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2]);
		}

		public string GetInstanciationString()
		{
			var m = m_MatrixValues;
			// Doubled braces are literal braces in string.Format. Up to seven decimals with an f
			// suffix yield C# source that rebuilds this matrix.
			return string.Format("new Matrix3(new float[,] {{ {{ {0:0.#######}f, {1:0.#######}f, {2:0.#######}f }}, {{ {3:0.#######}f, {4:0.#######}f, {5:0.#######}f }}, {{ {6:0.#######}f, {7:0.#######}f, {8:0.#######}f }} }})", m[0, 0], m[0, 1], m[0, 2], m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2]);
		}

	}
}
