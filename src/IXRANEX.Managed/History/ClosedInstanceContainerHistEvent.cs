/*
 * History record for a closed document file. Undo, Redo and Clear change nothing, and the
 * constructor keeps no state.
 */
namespace IXRANEX.Managed.History
{
	/// <summary>
	/// "Document file closed" record.
	/// </summary>
	public class ClosedInstanceContainerHistEvent : InstanceContainerHistEventBase
	{
		public ClosedInstanceContainerHistEvent(string filePath)
		{
		}

		protected override void Undo(HistoryEventArgs args)
		{
		}

		protected override void Redo(HistoryEventArgs args)
		{
		}

		protected override void Clear(bool bReserveReferenceCount)
		{
		}
	}
}
