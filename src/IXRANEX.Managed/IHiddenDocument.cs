namespace IXRANEX.Managed
{
	/// <summary>
	/// A hidden helper document that the host closes through this interface.
	/// </summary>
	public interface IHiddenDocument
	{
		/// <summary>
		/// The host calls this to close the hidden document.
		/// </summary>
		void CloseDocument();
	}
}
