using System;

namespace IXRANEX.Managed
{
	/// <summary>Live 3-vector view into the storage of a matrix (a row of an OMatrix, the position of a TMatrix).</summary>
	[Serializable]
	internal class ArrayVector : VectorBase
	{
		private double[] m_arStorage;
		private int m_nOffset;
		private int m_nStride;

		public ArrayVector(double[] arStorage, int nOffset, int nStride)
		{
			m_arStorage = arStorage;
			m_nOffset = nOffset;
			m_nStride = nStride;
		}

		public override double this[uint index]
		{
			get { return m_arStorage[m_nOffset + m_nStride * (int)index]; }
			set { m_arStorage[m_nOffset + m_nStride * (int)index] = value; }
		}
	}
}
