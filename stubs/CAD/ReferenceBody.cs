// Stand-in for the CAD kernel (outside program): a part's kernel body mirrored into an assembly instance.
using System;

namespace IXRANEX.Managed.CAD
{
	[Serializable]
	public class ReferenceBody : Reference
	{
		public ReferenceBody(Body prototype)
			: base(prototype)
		{
		}
	}
}
