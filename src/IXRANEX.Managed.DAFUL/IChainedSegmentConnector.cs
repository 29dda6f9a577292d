namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Entity usable as a chained-segment connector.</summary>
	public interface IChainedSegmentConnector
	{
	}
}
