/*
 * A point stored as a Vector; the constructor builds a new Vector from the given one, while Point
 * and Value return the stored instance.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Point given by its coordinates.</summary>
	[Serializable]
	public class PointExpression : PointBase
	{
		private Vector m_vecPoint = new Vector();

		public PointExpression()
		{
		}

		public PointExpression(VectorBase vecPoint)
		{
			m_vecPoint = new Vector(vecPoint);
		}

		[XmlElement("Point")]
		public Vector Point
		{
			get { return m_vecPoint; }
			set { m_vecPoint = value; }
		}

		public override VectorBase Value
		{
			get { return m_vecPoint; }
		}
	}
}
