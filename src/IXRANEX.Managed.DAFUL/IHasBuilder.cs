using System.Collections.Generic;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Entity built from CAD bodies (its builders).</summary>
	public interface IHasBuilder
	{
		ObjectBase[] GetBuilder();
	}
}
