/*
 * An orientation that keeps its own copy of an OMatrix and is serialized to XML as nine row-major
 * values.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Orientation given by its matrix.</summary>
	[Serializable]
	public class OrientationMatrix : OrientationBase
	{
		private OMatrix m_matValue = new OMatrix();

		public OrientationMatrix()
		{
		}

		public OrientationMatrix(OMatrix mat)
		{
			m_matValue = new OMatrix(mat);
		}

		/// <summary>Nine values, [3*row+col].</summary>
		[XmlArray("Matrix")]
		public double[] Matrix
		{
			// The getter returns a fresh copy, while Value returns the stored matrix itself.
			get { return m_matValue.GetArray(); }
			set { m_matValue = new OMatrix(value); }
		}

		public override OMatrix Value
		{
			get { return m_matValue; }
		}
	}
}
