using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a curve set of a part inside an assembled body.</summary>
	[Serializable]
	public class ReferencePartSetCurve : ReferenceSetCurve
	{
		public ReferencePartSetCurve(SetCurveBase setCurve)
			: base(setCurve)
		{
		}
	}
}
