using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Records the value that owner.member (field or property, private included) held before a change;
	/// undo and redo swap it with the current value.
	/// </summary>
	public class DocumentSimpleValueModifiedEvent<T> : HistoryEvent
	{
		/// <summary>
		/// Rebuilds the stored value before it is restored (keys recorded with it first, stored value second).
		/// </summary>
		public delegate object PreExecuteCallback(object eventArgs, object storedValue);

		#region private
		private Document m_doc;
		private object m_owner;
		private string m_strMember;
		private object m_value;
		private object m_eventArgs;
		private PreExecuteCallback m_callback;
		private IUpdateDocAddOn[] m_addOns;
		#endregion

		#region constructor
		private DocumentSimpleValueModifiedEvent(Document doc, object owner, string member, object value, object eventArgs, PreExecuteCallback cb, IUpdateDocAddOn[] addOns)
		{
			m_doc = doc;
			m_owner = owner;
			m_strMember = member;
			m_value = value;
			m_eventArgs = eventArgs;
			m_callback = cb;
			m_addOns = addOns;
		}
		#endregion

		#region HistoryEvent
		protected override void Undo(HistoryEventArgs args)
		{
			object restore = m_value;
			if (m_callback != null)
			{
				// the recorded keys describe the value stored before the change
				restore = m_callback(m_eventArgs, m_value);
			}
			Swap(restore);
		}

		protected override void Redo(HistoryEventArgs args)
		{
			Swap(m_value);
		}

		protected override void Clear(bool bReserveReferenceCount)
		{
			m_owner = null;
			m_value = null;
			m_eventArgs = null;
			m_addOns = null;
		}

		private void Swap(object restore)
		{
			object current = GetMemberValue(m_owner, m_strMember);
			SetMemberValue(m_owner, m_strMember, restore);
			m_value = current;
			if (m_addOns != null && m_doc != null)
			{
				foreach (IUpdateDocAddOn addOn in m_addOns)
				{
					if (addOn != null)
					{
						addOn.AddEntity(m_doc.Key);
					}
				}
			}
		}
		#endregion

		#region static
		/// <summary>
		/// Records the current value of owner.member.
		/// </summary>
		public static void DocumentSimpleValueModified(Document doc, object owner, string member)
		{
			if (DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
			{
				Record(doc, owner, member, GetMemberValue(owner, member), null, null, null);
			}
		}

		/// <summary>
		/// Records value (a snapshot taken before the change; null = the current value) and the add-ons to run after undo/redo.
		/// </summary>
		public static void DocumentSimpleValueModified(Document doc, object owner, string member, T value, IUpdateDocAddOn[] addOns)
		{
			if (DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
			{
				object stored = value != null ? (object)value : GetMemberValue(owner, member);
				Record(doc, owner, member, stored, null, null, addOns);
			}
		}

		/// <summary>
		/// Records value with data (keys) from which cb rebuilds it on undo.
		/// </summary>
		public static void DocumentSimpleValueModified(Document doc, object owner, string member, object value, object eventArgs, PreExecuteCallback cb)
		{
			if (DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
			{
				Record(doc, owner, member, value, eventArgs, cb, null);
			}
		}

		private static void Record(Document doc, object owner, string member, object value, object eventArgs, PreExecuteCallback cb, IUpdateDocAddOn[] addOns)
		{
			DocumentCategoryAddRemoveEventBase.AddEventCore(doc,
				new DocumentSimpleValueModifiedEvent<T>(doc, owner, member, value, eventArgs, cb, addOns));
		}
		#endregion
	}
}
