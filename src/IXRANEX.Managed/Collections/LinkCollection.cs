/*
 * Holds an ordered list of links, each built from this collection and a target, so the links
 * report to the collection rather than to the owner. Update notices from live targets pass on to
 * the owner. A destroyed target, or a destroy request naming one, removes every link to it, tells
 * the owner with a destroy argument and then asks a live owner to update. A destroy request with a
 * null notifier clears all links.
 */
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.Collections
{
	/// <summary>
	/// Non-owning links to several objects. Destroyed targets drop out and the owner is told
	/// (LinkRequestUpdate with the target and the "target removed" reason).
	/// </summary>
	[Serializable]
	public class LinkCollection<TItem, TLink, TList> : ILinkContainer, ISlot, IHeldContainer
		where TLink : Linker<TItem>, ILink
		where TList : IList<TLink>, new()
	{
		private ILinkContainer m_owner;
		protected TList m_lstLinks;

		public LinkCollection(ILinkContainer owner)
		{
			m_owner = owner;
			m_lstLinks = new TList();
			LinkContainer lc = owner as LinkContainer;
			if (lc != null)
			{
				// Registering as a slot lets the owner's release reach the links through
				// ISlot.Release.
				lc.AddSlot(this);
			}
		}

		/// <summary>Adopts the targets of links read from an old file.</summary>
		public LinkCollection(ILinkContainer owner, TList legacyLinks)
			: this(owner)
		{
			if (legacyLinks == null)
			{
				return;
			}
			foreach (TLink old in legacyLinks)
			{
				if (old == null)
				{
					continue;
				}
				TItem item = old.Object;
				// The old link's target is cleared before Add builds a new link to it; null
				// targets are then skipped by Add.
				old.Object = default(TItem);
				Add(item);
			}
		}

		public int Count
		{
			get { return m_lstLinks.Count; }
		}

		public void Add(TItem item)
		{
			if (item == null)
			{
				return;
			}
			// TLink needs a public constructor taking (this collection, item); the same item may
			// be added more than once.
			TLink link = (TLink)Activator.CreateInstance(typeof(TLink), this, item);
			m_lstLinks.Add(link);
		}

		public bool Remove(TItem item)
		{
			for (int i = 0; i < m_lstLinks.Count; i++)
			{
				// Only the first link to the item is removed, and its target is cleared.
				if (ReferenceEquals(m_lstLinks[i].Object, item))
				{
					TLink link = m_lstLinks[i];
					m_lstLinks.RemoveAt(i);
					link.Object = default(TItem);
					return true;
				}
			}
			return false;
		}

		public void Clear()
		{
			foreach (TLink link in m_lstLinks)
			{
				link.Object = default(TItem);
			}
			m_lstLinks.Clear();
		}

		protected int IndexOf(TItem item)
		{
			for (int i = 0; i < m_lstLinks.Count; i++)
			{
				if (ReferenceEquals(m_lstLinks[i].Object, item))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>The targets, in order.</summary>
		protected List<TItem> GetItems()
		{
			List<TItem> lst = new List<TItem>();
			foreach (TLink link in m_lstLinks)
			{
				TItem item = link.Object;
				if (item != null)
				{
					lst.Add(item);
				}
			}
			return lst;
		}

		#region ILinkContainer
		void ILinkContainer.LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			ObjectBase ob = objNotifier as ObjectBase;
			if (ob != null && ob.IsDestroyed)
			{
				// A notice from a destroyed target is treated as its removal, not forwarded as an
				// update.
				OnTargetRemoved(ob, arg);
			}
			else if (m_owner != null)
			{
				m_owner.LinkRequestUpdate(objNotifier, arg);
			}
		}

		void ILinkContainer.LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			if (objNotifier == null)
			{
				Clear();
				return;
			}
			OnTargetRemoved(objNotifier, arg);
		}

		private void OnTargetRemoved(object target, LinkEventArgs arg)
		{
			if (m_owner != null)
			{
				// The owner is told before the links go; a non-destroy argument is replaced by an
				// Auto destroy argument.
				m_owner.LinkRequestUpdate(target, (arg as DestroyEventArgs) ?? new DestroyEventArgs(DestroyType.Auto));
			}
			bool bRemoved = false;
			// The loop runs backwards so RemoveAt skips nothing; for links [A, B, A] and target A,
			// the list becomes [B].
			for (int i = m_lstLinks.Count - 1; i >= 0; i--)
			{
				if (ReferenceEquals(m_lstLinks[i].Object, target))
				{
					m_lstLinks.RemoveAt(i);
					bRemoved = true;
				}
			}
			ObjectBase owner = ObjectBase.ResolveObject(m_owner);
			// The owner update is asked for only when a link was actually removed and the owner is
			// still alive.
			if (bRemoved && owner != null && !owner.IsDestroyed)
			{
				owner.CallUpdateAfterReserve();
			}
		}
		#endregion

		#region ISlot, IHeldContainer
		void ISlot.Release(DestroyEventArgs args)
		{
			foreach (TLink link in m_lstLinks)
			{
				ISlot slot = link as ISlot;
				if (slot != null)
				{
					slot.Release(args);
				}
			}
		}

		void ISlot.NotifyAddedToDocument(AddToDocEventArgs args)
		{
		}

		ILinkContainer IHeldContainer.HolderContainer
		{
			get { return m_owner; }
		}
		#endregion
	}
}
