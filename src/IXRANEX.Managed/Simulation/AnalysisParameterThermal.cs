/*
 * Thermal settings: the shared integrator defaults plus a steady-state flag that defaults to false
 * and marks the owner modified when set.
 */
using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Integrator settings of thermal analysis.
	/// </summary>
	[Serializable]
	public class AnalysisParameterThermal : AnalysisParameterBase
	{
		private bool m_bUseSteadyStateAnalysis;

		public AnalysisParameterThermal()
		{
		}

		public bool UseSteadyStateAnalysis
		{
			get { return m_bUseSteadyStateAnalysis; }
			set { Set(ref m_bUseSteadyStateAnalysis, value); }
		}
	}
}
