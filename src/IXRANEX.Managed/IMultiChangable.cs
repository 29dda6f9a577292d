namespace IXRANEX.Managed
{
	/// <summary>
	/// Marker of entities that can be edited together in a multi-selection.
	/// </summary>
	public interface IMultiChangable
	{
	}
}
