using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Face set defined in a part document; referenced in assemblies as ReferencePartSetFace.</summary>
	[Serializable]
	public class PartSetFace : SetFace
	{
		public PartSetFace(string strName)
			: base(strName)
		{
		}

		protected override void MakeReferenceImpl(LinkedList<Reference> lstRef)
		{
			lstRef.AddLast(new ReferencePartSetFace(this));
		}
	}
}
