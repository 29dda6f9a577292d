using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Arguments passed to the events and add-ons of one undo/redo/operation step.
	/// </summary>
	public class HistoryEventArgs : EventArgs
	{
		public HistoryEventArgs()
		{
		}
	}
}
