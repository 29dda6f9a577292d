namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// An entity that a simulation scenario can activate or deactivate.
	/// </summary>
	public interface IEnableForSimulationScenario
	{
		/// <summary>
		/// Scenario.GetTargetType returns this, also for a Reference whose prototype implements
		/// this.
		/// </summary>
		string TargetType { get; }
	}
}
