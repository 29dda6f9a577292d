/*
 * Builds a placement from two separate definitions, a point and an orientation. Position and
 * Orientation forward to their Value, and XML serialization writes the two definitions as the
 * Point and Orientation elements.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Placement given by a point and an orientation.</summary>
	[Serializable]
	public class TransformPointAndOrientation : TransformBase
	{
		/// <summary>
		/// Defaults give a parameterless instance, such as one the XmlSerializer creates,
		/// definitions to read before any are assigned.
		/// </summary>
		private PointBase m_point = new PointExpression();
		private OrientationBase m_orientation = new OrientationMatrix();

		public TransformPointAndOrientation()
		{
		}

		public TransformPointAndOrientation(PointBase point, OrientationBase orientation)
		{
			// The given objects are stored by reference, so changes to them show in this
			// placement. A null argument makes Position or Orientation throw when read.
			m_point = point;
			m_orientation = orientation;
		}

		/// <summary>
		/// The serializer reads and writes this element only as a PointExpression.
		/// </summary>
		[XmlElement("Point", typeof(PointExpression))]
		public PointBase Point
		{
			get { return m_point; }
			set { m_point = value; }
		}

		/// <summary>
		/// As with Point, the element is bound to the single type OrientationMatrix.
		/// </summary>
		[XmlElement("Orientation", typeof(OrientationMatrix))]
		public OrientationBase OrientationDefinition
		{
			get { return m_orientation; }
			set { m_orientation = value; }
		}

		public override VectorBase Position
		{
			get { return m_point.Value; }
		}

		public override OMatrix Orientation
		{
			get { return m_orientation.Value; }
		}
	}
}
