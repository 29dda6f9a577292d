using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Integrator settings of dynamic analysis.
	/// </summary>
	[Serializable]
	public class AnalysisParameterDynamic : AnalysisParameterBase
	{
		public AnalysisParameterDynamic()
		{
		}
	}
}
