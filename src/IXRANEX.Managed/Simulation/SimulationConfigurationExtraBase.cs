using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Named add-on data of a simulation configuration (held by ConfigurationExtraCollection).
	/// </summary>
	[Serializable]
	public abstract class SimulationConfigurationExtraBase : LinkContainer
	{
		protected SimulationConfigurationExtraBase()
		{
		}
	}
}
