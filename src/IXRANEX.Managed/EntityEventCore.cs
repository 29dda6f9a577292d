using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Event hub of an entity (Object&lt;EntityEventCore&gt;).
	/// </summary>
	[Serializable]
	public class EntityEventCore : ObjectEventCore
	{
		public EntityEventCore(ObjectBase obj)
			: base(obj)
		{
		}
	}
}
