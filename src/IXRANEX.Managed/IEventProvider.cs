namespace IXRANEX.Managed
{
	/// <summary>
	/// Something that takes part in update propagation: an object or its event core.
	/// </summary>
	public interface IEventProvider
	{
	}
}
