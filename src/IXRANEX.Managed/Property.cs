using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Property bag owned by an Entity; its updates are routed to the entity's OnUpdatePropertyImpl.
	/// </summary>
	[Serializable]
	public class Property : ObjectBase, IOwned, IAttributeContainer
	{
		private Child<AttributeCollection, LinkContainer.Update> m_Attributes;

		public Property()
		{
			m_Attributes = new Child<AttributeCollection, LinkContainer.Update>(this, new AttributeCollection());
		}

		/// <summary>
		/// Whether the property may be handed to outside tools (grid option criterion).
		/// </summary>
		[XmlIgnore]
		public virtual bool IsExternable
		{
			get { return true; }
		}

		[XmlIgnore]
		public override AttributeCollection Attributes
		{
			get { return m_Attributes.Object; }
		}

		/// <summary>
		/// An update of a part of the property is an update of the property: the entity hears it.
		/// </summary>
		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestUpdate(objNotifier, arg);
			raise_OnUpdate(this, arg);
		}

		/// <summary>
		/// A destroy-linked target of an owned part (a plain container such as the initial velocity) died:
		/// its link is cleared and the property stays; any other notifier destroys the property.
		/// </summary>
		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			if (objNotifier is LinkContainer && !(objNotifier is ObjectBase))
			{
				return;
			}
			base.LinkRequestDestroy(objNotifier, arg);
		}
	}
}
