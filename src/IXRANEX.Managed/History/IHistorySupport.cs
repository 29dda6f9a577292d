namespace IXRANEX.Managed.History
{
	/// <summary>
	/// An object (a document) that holds an undo history.
	/// </summary>
	public interface IHistorySupport
	{
		HistoryManager HistoryManager { get; }
	}
}
