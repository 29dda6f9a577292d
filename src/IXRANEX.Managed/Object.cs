using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Object whose event hub is of the given type.
	/// </summary>
	[Serializable]
	public abstract class Object<TEventCore> : ObjectBase where TEventCore : ObjectEventCore
	{
		protected override ObjectEventCore CreateEventCore()
		{
			return (ObjectEventCore)Activator.CreateInstance(typeof(TEventCore), this);
		}
	}
}
