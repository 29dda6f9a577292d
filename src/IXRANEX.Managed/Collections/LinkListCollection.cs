/*
 * Ordered, enumerable view over non-owning links, built on the LinkCollection base. Enumeration
 * walks a snapshot returned by GetItems, so links can be removed while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXRANEX.Managed.Collections
{
	/// <summary>
	/// Ordered, enumerable list of non-owning links.
	/// </summary>
	[Serializable]
	public class LinkListCollection<TItem, TLink, TList> : LinkCollection<TItem, TLink, TList>, IEnumerable<TItem>
		where TLink : Linker<TItem>, ILink
		where TList : IList<TLink>, new()
	{
		public LinkListCollection(ILinkContainer owner)
			: base(owner)
		{
		}

		public LinkListCollection(ILinkContainer owner, TList legacyLinks)
			: base(owner, legacyLinks)
		{
		}

		public bool Contains(TItem item)
		{
			// A null item yields false without searching the links.
			return item != null && IndexOf(item) >= 0;
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			// a copy: callers remove while enumerating
			return GetItems().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// The non-generic enumerator forwards to the snapshot enumerator.
			return GetEnumerator();
		}
	}
}
