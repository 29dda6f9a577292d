/*
 * Eigenvalue settings; TypeForAnalysis defaults to Count, its only member, and EigenParameter is
 * null until it is set.
 */
using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Settings of eigenvalue analysis.
	/// </summary>
	[Serializable]
	public class AnalysisParameterEigenvalue : ParameterBase
	{
		public enum AnalysisType
		{
			Count
		}

		private AnalysisType m_typeForAnalysis = AnalysisType.Count;
		private EigenvalueAnalysisParameter m_eigenParameter;

		public AnalysisParameterEigenvalue()
		{
		}

		public AnalysisType TypeForAnalysis
		{
			get { return m_typeForAnalysis; }
			set { Set(ref m_typeForAnalysis, value); }
		}

		public EigenvalueAnalysisParameter EigenParameter
		{
			get { return m_eigenParameter; }
			// Only replacing the object through this setter marks the owner modified here.
			set { Set(ref m_eigenParameter, value); }
		}
	}
}
