/*
 * A 3x3 matrix read through a storage array with a row stride and a column stride. Matrices with
 * their own storage use row-major strides 3 and 1, while the internal constructor views another
 * array with any strides. GetArray flattens either layout into a fresh row-major copy, and the
 * operators work on those copies.
 */
using System;

namespace IXRANEX.Managed
{
	/// <summary>3x3 matrix (orientation or inertia tensor); its rows are the local X, Y and Z axes.
	/// It keeps its own values, or views the rotation part of a TMatrix.</summary>
	[Serializable]
	public class OMatrix
	{
		private double[] m_arStorage;
		private int m_nRowStride = 3;
		private int m_nColumnStride = 1;

		/// <summary>Identity.</summary>
		public OMatrix()
		{
			m_arStorage = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
		}

		public OMatrix(OMatrix mat)
		{
			m_arStorage = mat.GetArray();
		}

		/// <summary>Nine values, [3*row+col].</summary>
		public OMatrix(double[] arValue)
		{
			m_arStorage = (double[])arValue.Clone();
		}

		/// <summary>
		/// Keeps the caller's array without copying, so writes such as TransposeOrientation land in
		/// that array.
		/// </summary>
		internal OMatrix(double[] arStorage, int nRowStride, int nColumnStride)
		{
			m_arStorage = arStorage;
			m_nRowStride = nRowStride;
			m_nColumnStride = nColumnStride;
		}

		public VectorBase this[Coordinate row]
		{
			// The row starts at storage offset rowStride*row and steps by columnStride; with
			// strides 4 and 1, row 1 starts at index 4.
			get { return new ArrayVector(m_arStorage, m_nRowStride * (int)row, m_nColumnStride); }
		}

		public VectorBase XVector
		{
			get { return this[Coordinate.X]; }
		}

		public VectorBase YVector
		{
			get { return this[Coordinate.Y]; }
		}

		public VectorBase ZVector
		{
			get { return this[Coordinate.Z]; }
		}

		public double[] GetArray()
		{
			double[] arValue = new double[9];
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					// Element (i, j) sits at rowStride*i + columnStride*j; with strides 3 and 1,
					// element (1, 2) is index 5.
					arValue[3 * i + j] = m_arStorage[m_nRowStride * i + m_nColumnStride * j];
				}
			}
			return arValue;
		}

		public void TransposeOrientation()
		{
			// The snapshot is needed because writing in place would overwrite entries that are
			// still to be read.
			double[] arValue = GetArray();
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					m_arStorage[m_nRowStride * i + m_nColumnStride * j] = arValue[3 * j + i];
				}
			}
		}

		public static OMatrix operator *(OMatrix a, OMatrix b)
		{
			double[] arA = a.GetArray();
			double[] arB = b.GetArray();
			double[] arValue = new double[9];
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					for (int k = 0; k < 3; k++)
					{
						// Row i of a times column j of b; the result gets new storage of its own.
						arValue[3 * i + j] += arA[3 * i + k] * arB[3 * k + j];
					}
				}
			}
			return new OMatrix(arValue);
		}

		public static bool operator ==(OMatrix a, OMatrix b)
		{
			// ReferenceEquals keeps the null checks from calling this operator again; values are
			// compared exactly, with no tolerance.
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			double[] arA = a.GetArray();
			double[] arB = b.GetArray();
			for (int i = 0; i < 9; i++)
			{
				if (arA[i] != arB[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(OMatrix a, OMatrix b)
		{
			return !(a == b);
		}
	}
}
