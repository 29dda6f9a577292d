namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: heat-generation target (thermal).</summary>
	public interface IHeatGenerationComponent
	{
	}
}
