using System;

namespace IXRANEX.Managed
{
	/// <summary>4x4 homogeneous transform (column vectors: global = T * local); the rotation's columns are the local axes,
	/// the last column the position.</summary>
	[Serializable]
	public class TMatrix
	{
		private double[] m_arValue = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

		public TMatrix()
		{
		}

		public TMatrix(OMatrix orientation, VectorBase position)
		{
			double[] arOrient = orientation.GetArray();
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					this[i, j] = arOrient[3 * j + i];
				}
				this[i, 3] = position[(uint)i];
			}
		}

		public double this[int row, int column]
		{
			get { return m_arValue[4 * row + column]; }
			set { m_arValue[4 * row + column] = value; }
		}

		/// <summary>Live view of the position column.</summary>
		public VectorBase Position
		{
			get { return new ArrayVector(m_arValue, 3, 4); }
		}

		/// <summary>Live view of the rotation as an OMatrix (rows = local axes).</summary>
		public OMatrix Orientation
		{
			get { return new OMatrix(m_arValue, 1, 4); }
		}

		public static TMatrix operator *(TMatrix a, TMatrix b)
		{
			TMatrix mat = new TMatrix();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					double dSum = 0.0;
					for (int k = 0; k < 4; k++)
					{
						dSum += a[i, k] * b[k, j];
					}
					mat[i, j] = dSum;
				}
			}
			return mat;
		}

		public static bool operator ==(TMatrix a, TMatrix b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			for (int i = 0; i < 16; i++)
			{
				if (a.m_arValue[i] != b.m_arValue[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(TMatrix a, TMatrix b)
		{
			return !(a == b);
		}
	}
}
