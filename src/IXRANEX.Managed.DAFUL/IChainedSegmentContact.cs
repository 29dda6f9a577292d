namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Entity usable as a chained-segment contact geometry.</summary>
	public interface IChainedSegmentContact
	{
	}
}
