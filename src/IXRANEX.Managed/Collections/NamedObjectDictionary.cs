/*
 * Owned objects kept in insertion order in m_lstItems, with m_dicItems as a name index over the
 * same slots. Each item sits in an Update Child slot, so its notifications come to this
 * dictionary. LinkRequestUpdate removes destroyed items, and the owner gets AddChild or
 * DestroyChild. A renamed item keeps its old key until ChangeName re-keys it; FindItem covers that
 * gap with a linear scan.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IXRANEX.Managed.Collections
{
	/// <summary>
	/// Owned objects looked up by name; their Owner is the dictionary's owner, which is told when one is
	/// added (AddChild) or destroyed (DestroyChild).
	/// </summary>
	[Serializable]
	public class NamedObjectDictionary<T> : LinkContainer, IEnumerable<T> where T : ObjectBase
	{
		/// <summary>
		/// The list decides membership and order. Count, IndexOf and enumeration all read it, never
		/// the dictionary.
		/// </summary>
		private List<Child<T, LinkContainer.Update>> m_lstItems = new List<Child<T, LinkContainer.Update>>();
		private Dictionary<string, Child<T, LinkContainer.Update>> m_dicItems = new Dictionary<string, Child<T, LinkContainer.Update>>();

		public NamedObjectDictionary(IOwned owner)
			: base(owner)
		{
		}

		public int Count
		{
			get { return m_lstItems.Count; }
		}

		/// <summary>Item of this name; throws KeyNotFoundException when absent.</summary>
		public T this[string strName]
		{
			get
			{
				T item = FindItem(strName);
				if (item == null)
				{
					throw new KeyNotFoundException(strName);
				}
				return item;
			}
		}

		public ObjectBase Find(string strName)
		{
			return FindItem(strName);
		}

		/// <summary>The item keyed under this name, else an item renamed to it but not re-keyed yet (owners check a new name before ChangeName).</summary>
		private T FindItem(string strName)
		{
			Child<T, LinkContainer.Update> slot;
			// A null name returns null here, because Dictionary.TryGetValue throws on a null key.
			if (strName == null)
			{
				return null;
			}
			// A key hit is accepted only if the item's current name still matches; a stale key
			// falls through to the scan below.
			if (m_dicItems.TryGetValue(strName, out slot) && slot.Object != null && slot.Object.Name == strName)
			{
				return slot.Object;
			}
			foreach (Child<T, LinkContainer.Update> item in m_lstItems)
			{
				if (item.Object != null && item.Object.Name == strName)
				{
					return item.Object;
				}
			}
			return null;
		}

		public void Add(T item)
		{
			// Null items and items already present (compared by reference) are ignored, so adding
			// the same object twice keeps a single slot.
			if (item == null || IndexOf(item) >= 0)
			{
				return;
			}
			// Building the slot sets this dictionary as the item's container and subscribes the
			// slot to the item's events.
			Child<T, LinkContainer.Update> slot = new Child<T, LinkContainer.Update>(this, item);
			m_lstItems.Add(slot);
			if (item.Name != null)
			{
				// An unnamed item is stored only in the list. A second item with the same name
				// takes over the key, and the first one stays in the list.
				m_dicItems[item.Name] = slot;
			}
			ObjectBase owner = Owner;
			if (owner != null)
			{
				// The owner is told only after the item is in both the list and the index.
				owner.LinkRequestUpdate(item, new LinkEventArgs(NotifyReason.AddChild));
			}
		}

		public bool Remove(T item)
		{
			int index = IndexOf(item);
			if (index < 0)
			{
				return false;
			}
			Child<T, LinkContainer.Update> slot = m_lstItems[index];
			m_lstItems.RemoveAt(index);
			// The key is found by slot rather than by name, since the item may have been renamed
			// since it was keyed.
			RemoveKey(slot);
			// Setting the slot's object to null detaches the item, clearing its container and
			// unsubscribing the slot.
			slot.Object = null;
			return true;
		}

		/// <summary>Re-keys an item after it was renamed.</summary>
		public void ChangeName(string oldName, T item)
		{
			int index = IndexOf(item);
			if (index < 0)
			{
				return;
			}
			Child<T, LinkContainer.Update> slot = m_lstItems[index];
			Child<T, LinkContainer.Update> old;
			// The old key is removed only if it points at this item's slot, so another item keyed
			// under that name keeps its entry.
			if (oldName != null && m_dicItems.TryGetValue(oldName, out old) && ReferenceEquals(old, slot))
			{
				m_dicItems.Remove(oldName);
			}
			if (item.Name != null)
			{
				m_dicItems[item.Name] = slot;
			}
		}

		public void Clear()
		{
			// Each item is detached before both collections are emptied.
			foreach (Child<T, LinkContainer.Update> slot in m_lstItems)
			{
				slot.Object = null;
			}
			m_lstItems.Clear();
			m_dicItems.Clear();
		}

		private int IndexOf(T item)
		{
			for (int i = 0; i < m_lstItems.Count; i++)
			{
				if (ReferenceEquals(m_lstItems[i].Object, item))
				{
					return i;
				}
			}
			return -1;
		}

		private void RemoveKey(Child<T, LinkContainer.Update> slot)
		{
			// Removing an entry during foreach is allowed here only because the loop returns at
			// once and never moves the enumerator again.
			foreach (KeyValuePair<string, Child<T, LinkContainer.Update>> pair in m_dicItems)
			{
				if (ReferenceEquals(pair.Value, slot))
				{
					m_dicItems.Remove(pair.Key);
					return;
				}
			}
		}

		/// <summary>An item destroyed: the owner gets DestroyChild, the item drops out; other updates go to the owner.</summary>
		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			T item = objNotifier as T;
			// Only a destroyed item that is still held is handled here; all other notifications go
			// to the base class.
			if (item != null && item.IsDestroyed && IndexOf(item) >= 0)
			{
				ObjectBase owner = Owner;
				// An owner that is itself being destroyed is not sent DestroyChild.
				if (owner != null && !owner.IsDestroyed)
				{
					owner.LinkRequestUpdate(item, new LinkEventArgs(NotifyReason.DestroyChild));
				}
				Remove(item);
				return;
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Items are copied into a new list, so callers can add or remove items while
			// enumerating it.
			List<T> lst = new List<T>();
			foreach (Child<T, LinkContainer.Update> slot in m_lstItems)
			{
				if (slot.Object != null)
				{
					lst.Add(slot.Object);
				}
			}
			return lst.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
