using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Base of the values held in an AttributeCollection.
	/// </summary>
	[Serializable]
	public abstract class AttributeBase : LinkContainer
	{
		public AttributeBase()
		{
		}

		/// <summary>
		/// Migration hook called by the documents after an old file was opened.
		/// </summary>
		public virtual void OnDeserializationAttribute()
		{
		}
	}
}
