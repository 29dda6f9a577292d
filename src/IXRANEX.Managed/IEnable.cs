namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that can be enabled or disabled.
	/// </summary>
	public interface IEnable
	{
		/// <summary>
		/// Writable through the interface, so any caller may toggle an implementer.
		/// </summary>
		bool Enabled { get; set; }
	}
}
