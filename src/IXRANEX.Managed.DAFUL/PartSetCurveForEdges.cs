/*
 * Edge curve set that differs from its base only in the reference it adds: a part-level set-curve
 * reference instead of the plain one.
 */
using System;
using System.Collections.Generic;
namespace IXRANEX.Managed.DAFUL
{
	[Serializable]
	public class PartSetCurveForEdges : SetCurveForEdges
	{
		public PartSetCurveForEdges()
		{
		}
		public PartSetCurveForEdges(string strName) : base(strName)
		{
		}
		protected override void MakeReferenceImpl(System.Collections.Generic.LinkedList<Reference> lstRef)
		{
			lstRef.AddLast(new ReferencePartSetCurve(this));
		}
	}
}
