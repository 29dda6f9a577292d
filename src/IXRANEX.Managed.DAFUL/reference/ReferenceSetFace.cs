using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL.reference
{
	/// <summary>Reference to a face set of a sub-document.</summary>
	[Serializable]
	public class ReferenceSetFace : Reference
	{
		public ReferenceSetFace(SetFace setFace)
			: base(setFace)
		{
		}
	}
}
