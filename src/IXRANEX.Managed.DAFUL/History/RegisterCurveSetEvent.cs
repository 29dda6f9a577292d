/*
 * Undo record for edges dropped from a curve set. RegisterCurveSetModified looks up the set's
 * document by key and records an event only when that document accepts events. Undo registers each
 * saved edge again (true) and Redo drops them again (false), both in array order.
 */
using System;
using IXRANEX.Managed.History;

namespace IXRANEX.Managed.DAFUL.History
{
	/// <summary>
	/// Records edges registered for a curve set before they are dropped: undo registers them again, redo drops them.
	/// </summary>
	public class RegisterCurveSetEvent : HistoryEvent
	{
		#region private
		private Document3D m_doc;
		private UIntPtr m_keySet;
		private UIntPtr[] m_arKeyEdge;
		#endregion

		private RegisterCurveSetEvent(Document3D doc, UIntPtr keySet, UIntPtr[] arKeyEdge)
		{
			m_doc = doc;
			m_keySet = keySet;
			m_arKeyEdge = arKeyEdge;
		}

		#region HistoryEvent
		protected override void Undo(HistoryEventArgs args)
		{
			foreach (UIntPtr key in m_arKeyEdge)
			{
				m_doc.RegisterCurveset(m_keySet, key, true);
			}
		}

		protected override void Redo(HistoryEventArgs args)
		{
			foreach (UIntPtr key in m_arKeyEdge)
			{
				m_doc.RegisterCurveset(m_keySet, key, false);
			}
		}

		/// <summary>
		/// Clear empties the edge list, so a later Undo or Redo loops zero times and never touches
		/// the nulled document.
		/// </summary>
		protected override void Clear(bool bReserveReferenceCount)
		{
			m_doc = null;
			m_arKeyEdge = new UIntPtr[0];
		}
		#endregion

		public static void RegisterCurveSetModified(UIntPtr setKey, nuint[] edgeKeys)
		{
			ObjectBase ob = ObjectBase.GetObjectByKey(setKey);
			Document3D doc = ob == null ? null : ob.Document as Document3D;
			if (DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
			{
				// The edge keys are copied, so later changes to the caller's array do not alter
				// what undo restores.
				DocumentCategoryAddRemoveEventBase.AddEventCore(doc, new RegisterCurveSetEvent(doc, setKey, (UIntPtr[])edgeKeys.Clone()));
			}
		}
	}
}
