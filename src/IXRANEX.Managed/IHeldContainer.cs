namespace IXRANEX.Managed
{
	/// <summary>
	/// Container that is itself held by another container.
	/// </summary>
	internal interface IHeldContainer
	{
		/// <summary>
		/// The container that holds this one; visible only inside the assembly.
		/// </summary>
		ILinkContainer HolderContainer { get; }
	}
}
