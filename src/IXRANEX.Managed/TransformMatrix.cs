/*
 * Keeps a placement as one TMatrix. XML serialization sees it as a flat array of sixteen doubles,
 * row by row, and TransformBase sees it through the matrix's position and orientation.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Placement given by its 4x4 matrix.</summary>
	[Serializable]
	public class TransformMatrix : TransformBase
	{
		private TMatrix m_matValue = new TMatrix();

		public TransformMatrix()
		{
		}

		public TransformMatrix(TMatrix mat)
		{
			// Multiplying by the identity yields a new TMatrix with the same values, so later
			// edits to the caller's matrix do not reach this placement.
			m_matValue = mat * new TMatrix(); // a copy
		}

		/// <summary>Sixteen values, row by row.</summary>
		[XmlArray("Matrix")]
		public double[] Matrix
		{
			get
			{
				double[] arValue = new double[16];
				for (int i = 0; i < 16; i++)
				{
					// Row-major unpacking: for i = 7, row 7 / 4 = 1 and column 7 % 4 = 3, which is
					// the position's Y.
					arValue[i] = m_matValue[i / 4, i % 4];
				}
				return arValue;
			}
			set
			{
				// The array must hold at least sixteen values, or indexing throws. They are
				// written into the existing matrix, not into a new one.
				for (int i = 0; i < 16; i++)
				{
					m_matValue[i / 4, i % 4] = value[i];
				}
			}
		}

		public override VectorBase Position
		{
			get { return m_matValue.Position; }
		}

		public override OMatrix Orientation
		{
			get { return m_matValue.Orientation; }
		}
	}
}
