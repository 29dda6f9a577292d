using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Assembly made from a part document (placed as an AssembledBody).</summary>
	[Serializable]
	public class PartAssembly : Assembly
	{
		public PartAssembly(PartDocument doc)
			: base(doc)
		{
		}
	}
}
