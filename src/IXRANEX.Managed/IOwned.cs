namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that belongs to a document through its owner chain.
	/// </summary>
	public interface IOwned
	{
		/// <summary>
		/// InstanceContainer.BindInterface does nothing while this is null.
		/// </summary>
		Document Document { get; }
	}
}
