namespace IXRANEX.Managed
{
	/// <summary>
	/// Marker of body entities.
	/// </summary>
	public interface IBody
	{
	}
}
