namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Base of history records about instance-container documents.
	/// </summary>
	public abstract class InstanceContainerHistEventBase : HistoryEvent
	{
		/// <summary>
		/// Records the event in the document's history when it records now.
		/// </summary>
		public static void AddEventCore(Document doc, HistoryEvent ev)
		{
			DocumentCategoryAddRemoveEventBase.AddEventCore(doc, ev);
		}
	}
}
