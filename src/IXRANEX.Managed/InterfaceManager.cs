/*
 * Keeps a list of links to interface objects. Add skips null and duplicates, Remove clears a link
 * before dropping it, and each change marks the document modified. The links carry the Destroy
 * tag, so a destroyed target reaches LinkRequestDestroy, which prunes its entry.
 */
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Registry of a sub-system document's interface objects (hidden, not written to template XML).
	/// </summary>
	[Serializable]
	public class InterfaceManager : ObjectBase
	{
		private List<Link<IInterface, LinkContainer.None, LinkContainer.Destroy, LinkContainer.None>> m_lstInterface;

		public InterfaceManager()
		{
			m_lstInterface = new List<Link<IInterface, LinkContainer.None, LinkContainer.Destroy, LinkContainer.None>>();
		}

		/// <summary>
		/// The registered interfaces; null when there are none.
		/// </summary>
		public IEnumerable<IInterface> Interfaces
		{
			get
			{
				List<IInterface> lst = new List<IInterface>();
				foreach (Link<IInterface, LinkContainer.None, LinkContainer.Destroy, LinkContainer.None> lnk in m_lstInterface)
				{
					if (lnk.Object != null)
					{
						lst.Add(lnk.Object);
					}
				}
				// Callers get null rather than an empty sequence.
				return lst.Count == 0 ? null : lst;
			}
		}

		public bool Contains(IInterface itf)
		{
			return m_lstInterface.Exists(lnk => lnk.Object == itf);
		}

		public void Add(IInterface itf)
		{
			if (itf == null || Contains(itf))
			{
				return;
			}
			m_lstInterface.Add(new Link<IInterface, LinkContainer.None, LinkContainer.Destroy, LinkContainer.None>(this, itf));
			SetModified();
		}

		public void Remove(IInterface itf)
		{
			int nIndex = m_lstInterface.FindIndex(lnk => lnk.Object == itf);
			if (nIndex < 0)
			{
				return;
			}
			// Setting Object to null unsubscribes the link from the target's events before the
			// entry is dropped.
			m_lstInterface[nIndex].Object = default(IInterface);
			m_lstInterface.RemoveAt(nIndex);
			SetModified();
		}

		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestDestroy(objNotifier, arg);
			// Removes entries whose target was cleared, which is what OnTargetDestroyed leaves,
			// and entries that still point at the notifier.
			m_lstInterface.RemoveAll(lnk => lnk.Object == null || ReferenceEquals(lnk.Object, objNotifier));
		}
	}
}
