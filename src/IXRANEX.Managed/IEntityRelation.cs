using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Entity that knows the objects depending on it (deleted or selected with it).
	/// </summary>
	public interface IEntityRelation
	{
		/// <summary>
		/// Objects deleted or selected with this entity; the list may be empty.
		/// </summary>
		IEnumerable<ObjectBase> GetChildList();
	}
}
