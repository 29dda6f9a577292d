namespace IXRANEX.Managed
{
	/// <summary>
	/// Marks an object type that is no longer supported; such objects are removed on open.
	/// </summary>
	public interface IObsolete
	{
	}
}
