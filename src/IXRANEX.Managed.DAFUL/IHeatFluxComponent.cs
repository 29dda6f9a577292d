namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: heat-flux region (thermal).</summary>
	public interface IHeatFluxComponent
	{
	}
}
