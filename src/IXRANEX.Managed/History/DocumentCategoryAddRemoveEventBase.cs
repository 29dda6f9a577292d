namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Base of document events; its statics record an event in a document's history.
	/// </summary>
	public abstract class DocumentCategoryAddRemoveEventBase : HistoryEvent
	{
		/// <summary>
		/// True when the document has a history that records now (not undoing, redoing or reading).
		/// </summary>
		public static bool IsAvailableEvent(Document doc)
		{
			// A null document yields false.
			IHistorySupport support = doc;
			return support != null && support.HistoryManager != null && support.HistoryManager.IsRecording;
		}

		public static void AddEventCore(Document doc, HistoryEvent ev)
		{
			// Events raised while undoing, redoing or reading are dropped, not queued.
			if (IsAvailableEvent(doc))
			{
				((IHistorySupport)doc).HistoryManager.AddEvent(ev);
			}
		}
	}
}
