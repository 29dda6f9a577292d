namespace IXRANEX.Managed
{
	/// <summary>
	/// Untyped view of a link.
	/// </summary>
	public interface ILink
	{
		/// <summary>
		/// Target of the link, typed as object; callers cast it.
		/// </summary>
		object LinkedObject { get; }
	}
}
