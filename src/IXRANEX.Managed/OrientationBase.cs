using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Definition of an orientation.</summary>
	[Serializable]
	public abstract class OrientationBase
	{
		/// <summary>The orientation (a live object).</summary>
		[XmlIgnore]
		public abstract OMatrix Value { get; }
	}
}
