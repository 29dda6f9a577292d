using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a curve set of a sub-document.</summary>
	[Serializable]
	public class ReferenceSetCurve : Reference
	{
		public ReferenceSetCurve(SetCurveBase setCurve)
			: base(setCurve)
		{
		}
	}
}
