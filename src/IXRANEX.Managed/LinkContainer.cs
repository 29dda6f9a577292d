using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Holder of Child/Link slots: owned by the container whose slot holds it, receives its slots' notifications.
	/// </summary>
	[Serializable]
	public class LinkContainer : ILinkContainer, IDeserializationCallback, IHeldContainer
	{
		#region tags
		/// <summary>Slot tag: forward the target's updates (or its destruction as an update) to the holder.</summary>
		[Serializable]
		public sealed class Update
		{
		}

		/// <summary>Slot tag: target destroyed → holder.LinkRequestDestroy.</summary>
		[Serializable]
		public sealed class Destroy
		{
		}

		/// <summary>Slot tag: no notification.</summary>
		[Serializable]
		public sealed class None
		{
		}
		#endregion

		private ILinkContainer m_owner;
		private bool m_bNotifyOwner;
		private List<ISlot> m_lstSlots = new List<ISlot>();

		public LinkContainer()
		{
		}

		public LinkContainer(IOwned owner)
		{
			m_owner = owner as ILinkContainer;
		}

		#region owner chain
		/// <summary>Nearest owning ObjectBase.</summary>
		[XmlIgnore]
		public virtual ObjectBase Owner
		{
			get { return ObjectBase.ResolveObject(m_owner); }
		}

		/// <summary>Document reached through the owner chain.</summary>
		[XmlIgnore]
		public virtual Document Document
		{
			get
			{
				for (ILinkContainer lc = this; lc != null; )
				{
					Document doc = lc as Document;
					if (doc != null)
					{
						return doc;
					}
					IHeldContainer held = lc as IHeldContainer;
					lc = (held != null) ? held.HolderContainer : null;
				}
				return null;
			}
		}

		ILinkContainer IHeldContainer.HolderContainer
		{
			get { return m_owner; }
		}

		/// <summary>Sets the holder (null detaches); bNotify forwards this container's updates to it.</summary>
		public void SetContainer(ILinkContainer owner, bool bNotify)
		{
			m_owner = owner;
			m_bNotifyOwner = bNotify && !(this is ObjectBase);
		}
		#endregion

		#region slots
		internal void AddSlot(ISlot slot)
		{
			if (m_lstSlots == null)
			{
				m_lstSlots = new List<ISlot>();
			}
			m_lstSlots.Add(slot);
		}

		/// <summary>Destroys owned objects and unsubscribes the links of this container.</summary>
		internal void ReleaseSlots(DestroyEventArgs args)
		{
			if (m_lstSlots == null)
			{
				return;
			}
			foreach (ISlot slot in m_lstSlots.ToArray())
			{
				try
				{
					slot.Release(args);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.ToString());
				}
			}
		}

		internal virtual void NotifyAddedToDocument(AddToDocEventArgs args)
		{
			NotifyOwnedAddedToDocument(args);
		}

		/// <summary>Passes the notification on to the owned objects only.</summary>
		internal void NotifyOwnedAddedToDocument(AddToDocEventArgs args)
		{
			if (m_lstSlots == null)
			{
				return;
			}
			foreach (ISlot slot in m_lstSlots.ToArray())
			{
				slot.NotifyAddedToDocument(args);
			}
		}
		#endregion

		/// <summary>Marks the owning document modified.</summary>
		protected internal void SetModified()
		{
			Document doc = this.Document;
			if (doc != null)
			{
				doc.Modified = true;
			}
		}

		#region ILinkContainer
		/// <summary>A slot's target changed; a plain container passes it on to its holder when held with Update.</summary>
		public virtual void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			if (m_bNotifyOwner && m_owner != null)
			{
				m_owner.LinkRequestUpdate(objNotifier, arg);
			}
		}

		/// <summary>A destroy-linked target died, or (null, null): tear this container down.</summary>
		public virtual void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			if (objNotifier == null)
			{
				ReleaseSlots((arg as DestroyEventArgs) ?? new DestroyEventArgs(DestroyType.Auto));
			}
		}
		#endregion

		#region deserialization
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			OnDeserialization(sender);
		}

		protected virtual void OnDeserialization(object sender)
		{
			if (m_lstSlots == null)
			{
				m_lstSlots = new List<ISlot>();
			}
		}
		#endregion
	}
}
