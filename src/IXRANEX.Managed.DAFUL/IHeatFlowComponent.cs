namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: heat-flow region (thermal).</summary>
	public interface IHeatFlowComponent
	{
	}
}
