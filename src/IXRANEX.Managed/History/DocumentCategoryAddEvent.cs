namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Records an object added to a document category; undo takes it out again (kept for redo), redo adds it back.
	/// </summary>
	public class DocumentCategoryAddEvent : DocumentCategoryAddRemoveEventBase
	{
		#region private
		private Document3D m_doc;
		private ObjectBase m_object;
		#endregion

		public DocumentCategoryAddEvent(Document3D doc, ObjectBase ob)
		{
			m_doc = doc;
			m_object = ob;
		}

		#region HistoryEvent
		protected override void Undo(HistoryEventArgs args)
		{
			m_doc.Remove(m_object);
		}

		protected override void Redo(HistoryEventArgs args)
		{
			m_doc.Add(m_object);
		}

		protected override void Clear(bool bReserveReferenceCount)
		{
			m_doc = null;
			m_object = null;
		}
		#endregion
	}
}
