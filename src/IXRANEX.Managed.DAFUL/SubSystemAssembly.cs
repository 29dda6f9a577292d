using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Assembly made from a sub-system document (placed as a SubSystem).</summary>
	[Serializable]
	public class SubSystemAssembly : Assembly
	{
		public SubSystemAssembly(SubSystemDocument doc)
			: base(doc)
		{
		}
	}
}
