namespace IXRANEX.Managed.History
{
	/// <summary>
	/// "Document file closed" record: the file leaves the open set at once; undo puts it back
	/// (the records before it refer to it again), redo takes it out again.
	/// </summary>
	public class ClosedInstanceContainerHistEvent : InstanceContainerHistEventBase
	{
		private string m_strFilePath;

		public ClosedInstanceContainerHistEvent(string filePath)
		{
			m_strFilePath = filePath;
			InstanceContainerHistMgrAddon.CloseInstanceContainer(filePath);
		}

		protected override void Undo(HistoryEventArgs args)
		{
			InstanceContainerHistMgrAddon.OpenInstanceContainer(m_strFilePath);
		}

		protected override void Redo(HistoryEventArgs args)
		{
			InstanceContainerHistMgrAddon.CloseInstanceContainer(m_strFilePath);
		}

		protected override void Clear(bool bReserveReferenceCount)
		{
			m_strFilePath = null;
		}
	}
}
