namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that belongs to a body.
	/// </summary>
	public interface IHasBody
	{
		/// <summary>
		/// The body this object belongs to, seen only as its marker.
		/// </summary>
		IBody Body { get; }
	}
}
