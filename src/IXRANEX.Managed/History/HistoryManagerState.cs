namespace IXRANEX.Managed.History
{
	/// <summary>
	/// What the HistoryManager is doing; events are recorded only in None.
	/// </summary>
	public enum HistoryManagerState
	{
		None,
		Undo,
		Redo,
		Read
	}
}
