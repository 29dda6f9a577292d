using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Marks an entity that the user may not delete from the navigator (key "AttributeNotDeleteFromNavigator").
	/// </summary>
	[Serializable]
	public class AttributeNotDeleteFromNavigator : AttributeBase
	{
		public AttributeNotDeleteFromNavigator()
		{
		}
	}
}
