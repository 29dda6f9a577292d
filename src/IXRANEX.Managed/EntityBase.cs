using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Entity whose attributes are migrated after the document is read.
	/// </summary>
	[Serializable]
	public abstract class EntityBase : Object<EntityEventCore>
	{
		/// <summary>Moves old attribute data into the current form after load; nothing to do by default.</summary>
		public virtual void OnDeserializationForAttribute()
		{
		}
	}
}
