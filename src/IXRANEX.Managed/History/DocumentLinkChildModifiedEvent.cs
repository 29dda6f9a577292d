/*
 * History record that stores the object a Child or Link slot held before a change. The slot is
 * reached by reflection as a named member of an owner. Undo and Redo both swap the stored object
 * with the slot's current one, so they alternate correctly.
 */
using System.Reflection;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Records the object that a Child/Link slot (owner.member) held before a change;
	/// undo and redo swap it with the slot's current object.
	/// </summary>
	public class DocumentLinkChildModifiedEvent : HistoryEvent
	{
		#region private
		private object m_owner;
		private string m_strMember;
		private object m_object;
		#endregion

		private DocumentLinkChildModifiedEvent(object owner, string member, object obj)
		{
			m_owner = owner;
			m_strMember = member;
			m_object = obj;
		}

		#region HistoryEvent
		protected override void Undo(HistoryEventArgs args)
		{
			Swap();
		}

		protected override void Redo(HistoryEventArgs args)
		{
			Swap();
		}

		protected override void Clear(bool bReserveReferenceCount)
		{
			m_owner = null;
			m_object = null;
		}

		private void Swap()
		{
			// Assigning through the slot's Object property runs its setter, so the usual detach
			// and attach logic applies.
			object slot = GetMemberValue(m_owner, m_strMember);
			PropertyInfo pi = ObjectProperty(slot);
			object current = pi.GetValue(slot, null);
			pi.SetValue(slot, m_object, null);
			// After the swap, the record holds the object that was just displaced, ready for the
			// opposite step.
			m_object = current;
		}

		/// <summary>
		/// The most derived "Object" property of a Child/Link/Linker slot.
		/// </summary>
		private static PropertyInfo ObjectProperty(object slot)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
			// DeclaredOnly walks from the most derived type upward. A property that hides "Object"
			// with new is found first, and GetProperty does not fail with an ambiguous match.
			for (System.Type type = slot.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo pi = type.GetProperty("Object", flags);
				// A read-only Object property is skipped and the walk continues to the base type.
				if (pi != null && pi.CanWrite)
				{
					return pi;
				}
			}
			throw new System.MissingMemberException(slot.GetType().FullName, "Object");
		}
		#endregion

		public static void DocumentLinkChildModified(Document doc, object owner, string member)
		{
			// This must be called before the slot is changed, so the object it records is the
			// previous one.
			if (DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
			{
				object slot = GetMemberValue(owner, member);
				object obj = ObjectProperty(slot).GetValue(slot, null);
				DocumentCategoryAddRemoveEventBase.AddEventCore(doc, new DocumentLinkChildModifiedEvent(owner, member, obj));
			}
		}
	}
}
