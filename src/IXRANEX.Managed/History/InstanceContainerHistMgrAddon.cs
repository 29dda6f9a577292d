namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on of a document that holds instance containers.
	/// </summary>
	public class InstanceContainerHistMgrAddon
	{
		public InstanceContainerHistMgrAddon()
		{
		}

		/// <summary>
		/// A document file was opened.
		/// </summary>
		public static void OpenInstanceContainer(string documentFilePath)
		{
		}
	}
}
