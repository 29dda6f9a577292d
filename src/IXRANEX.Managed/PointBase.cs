using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Definition of a point.</summary>
	[Serializable]
	public abstract class PointBase : LinkContainer
	{
		/// <summary>The point's position (a live object).</summary>
		[XmlIgnore]
		public abstract VectorBase Value { get; }

		[XmlIgnore]
		public double X
		{
			get { return Value.X; }
		}

		[XmlIgnore]
		public double Y
		{
			get { return Value.Y; }
		}

		[XmlIgnore]
		public double Z
		{
			get { return Value.Z; }
		}
	}
}
