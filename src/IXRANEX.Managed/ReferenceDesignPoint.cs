using System;

namespace IXRANEX.Managed
{
	/// <summary>Reference to a design point of a sub-document (a point entity placed by the instance).</summary>
	[Serializable]
	public class ReferenceDesignPoint : Reference
	{
		public ReferenceDesignPoint(ObjectBase point)
			: base(point)
		{
		}
	}
}
