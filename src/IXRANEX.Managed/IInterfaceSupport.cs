namespace IXRANEX.Managed
{
	/// <summary>
	/// A document that keeps a registry of interface objects.
	/// </summary>
	public interface IInterfaceSupport
	{
		InterfaceManager Interfaces { get; }

		/// <summary>
		/// InstanceContainer still checks Interfaces and its list for null.
		/// </summary>
		void Initialize();
	}
}
