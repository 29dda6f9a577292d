/*
 * Simulation times and error limits. The defaults are a dynamic time of 1.0, a static time of 0.0,
 * a relative error of 0.0005 and a redundancy rounding of 1e-6. Each setter stores the value and
 * marks the owner modified when one is attached.
 */
using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Simulation times and error limits of a configuration.
	/// </summary>
	[Serializable]
	public class SimulationParameter : ParameterBase
	{
		private double m_dRelativeErrorValue = 0.0005;
		private double m_dRoundErrorOfRedundant = 1e-6;
		private double m_dTimeOfDynamicSimulation = 1.0;
		private double m_dTimeOfStaticSimulation = 0.0;

		public SimulationParameter()
		{
		}

		public double RelativeErrorValue
		{
			get { return m_dRelativeErrorValue; }
			set { Set(ref m_dRelativeErrorValue, value); }
		}

		public double RoundErrorOfRedundant
		{
			get { return m_dRoundErrorOfRedundant; }
			set { Set(ref m_dRoundErrorOfRedundant, value); }
		}

		public double TimeOfDynamicSimulation
		{
			get { return m_dTimeOfDynamicSimulation; }
			set { Set(ref m_dTimeOfDynamicSimulation, value); }
		}

		public double TimeOfStaticSimulation
		{
			get { return m_dTimeOfStaticSimulation; }
			set { Set(ref m_dTimeOfStaticSimulation, value); }
		}
	}
}
