/*
 * Undo record for face-set registration. The static recorder finds the set's Document3D by its key
 * and, when the document records events, stores a copy of the face keys. Undo calls
 * RegisterFaceset with true for each key, and Redo calls it with false.
 */
using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Records faces registered for a face set before they are dropped: undo registers them again, redo drops them.
	/// </summary>
	public class RegisterFaceSetEvent : HistoryEvent
	{
		#region private
		private Document3D m_doc;
		private UIntPtr m_keySet;
		private UIntPtr[] m_arKeyFace;
		#endregion

		private RegisterFaceSetEvent(Document3D doc, UIntPtr keySet, UIntPtr[] arKeyFace)
		{
			m_doc = doc;
			m_keySet = keySet;
			m_arKeyFace = arKeyFace;
		}

		#region HistoryEvent
		protected override void Undo(HistoryEventArgs args)
		{
			foreach (UIntPtr key in m_arKeyFace)
			{
				m_doc.RegisterFaceset(m_keySet, key, true);
			}
		}

		protected override void Redo(HistoryEventArgs args)
		{
			foreach (UIntPtr key in m_arKeyFace)
			{
				m_doc.RegisterFaceset(m_keySet, key, false);
			}
		}

		protected override void Clear(bool bReserveReferenceCount)
		{
			m_doc = null;
			// With an empty array, the loops in Undo and Redo run zero times, so the nulled
			// document is never touched.
			m_arKeyFace = new UIntPtr[0];
		}
		#endregion

		public static void RegisterFaceSetModified(UIntPtr setKey, UIntPtr[] faceKeys)
		{
			ObjectBase ob = ObjectBase.GetObjectByKey(setKey);
			// A key without an object, or an object whose document is not a Document3D, gives a
			// null document.
			Document3D doc = ob == null ? null : ob.Document as Document3D;
			if (DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
			{
				// Clone keeps the record apart from later changes to the caller's array.
				DocumentCategoryAddRemoveEventBase.AddEventCore(doc, new RegisterFaceSetEvent(doc, setKey, (UIntPtr[])faceKeys.Clone()));
			}
		}
	}
}
