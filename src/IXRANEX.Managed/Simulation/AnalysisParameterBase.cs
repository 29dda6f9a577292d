/*
 * Integrator settings with defaults. Every setter goes through ParameterBase.Set, which stores the
 * value and marks the owner modified even when the value is unchanged. No range checks are made.
 */
using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Integrator settings shared by dynamic, static and thermal analysis.
	/// </summary>
	[Serializable]
	public abstract class AnalysisParameterBase : ParameterBase
	{
		private double m_dConvergenceErrorTolerance = 0.001;
		private double m_dNumericalDampingValue = 1;
		/// <summary>
		/// By default the initial step of 1e-4 lies between the minimum of 1e-8 and the maximum of
		/// 1e-2; the setters do not keep that order.
		/// </summary>
		private double m_dInitialStepSize = 0.0001;
		private double m_dMaximumStepSize = 0.01;
		private double m_dMinimumStepSize = 0.00000001;
		private double m_dStepFactorValue = 2;
		private int m_nMaximumConvergence = 10;

		public double ConvergenceErrorTolerance
		{
			get { return m_dConvergenceErrorTolerance; }
			set { Set(ref m_dConvergenceErrorTolerance, value); }
		}

		public double NumericalDampingValue
		{
			get { return m_dNumericalDampingValue; }
			set { Set(ref m_dNumericalDampingValue, value); }
		}

		public double InitialStepSize
		{
			get { return m_dInitialStepSize; }
			set { Set(ref m_dInitialStepSize, value); }
		}

		public double MaximumStepSize
		{
			get { return m_dMaximumStepSize; }
			set { Set(ref m_dMaximumStepSize, value); }
		}

		public double MinimumStepSize
		{
			get { return m_dMinimumStepSize; }
			set { Set(ref m_dMinimumStepSize, value); }
		}

		public double StepFactorValue
		{
			get { return m_dStepFactorValue; }
			set { Set(ref m_dStepFactorValue, value); }
		}

		public int MaximumConvergence
		{
			get { return m_nMaximumConvergence; }
			set { Set(ref m_nMaximumConvergence, value); }
		}
	}
}
