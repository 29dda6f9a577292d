/*
 * Static-analysis settings on top of the shared integrator settings; each nested enum has a single
 * member, which is also the field's default.
 */
using System;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Solver settings of static analysis.
	/// </summary>
	[Serializable]
	public class AnalysisParameterStatic : AnalysisParameterBase
	{
		public enum JacobianEvaluationType
		{
			EveryTime
		}

		public enum SolvingType
		{
			UseStaticAnalysis
		}

		private int m_nMaximumInterGlobalLoop = 1000;
		private JacobianEvaluationType m_typeOfJacobianEval = JacobianEvaluationType.EveryTime;
		/// <summary>
		/// Defaults to false, while both analysis flags below default to true.
		/// </summary>
		private bool m_bOutputFileFlag;
		private bool m_bUseLinearAnalysis = true;
		private bool m_bUseNonLinearAnalysisWithoutRigidMode = true;
		private SolvingType m_typeForSolving = SolvingType.UseStaticAnalysis;

		public AnalysisParameterStatic()
		{
			// The base field initializers run first, so this replaces the 0.01 default with 1; the
			// owner is still null here, so nothing is marked modified.
			MaximumStepSize = 1;
		}

		public int MaximumInterGlobalLoop
		{
			get { return m_nMaximumInterGlobalLoop; }
			set { Set(ref m_nMaximumInterGlobalLoop, value); }
		}

		public JacobianEvaluationType TypeOfJacobianEval
		{
			get { return m_typeOfJacobianEval; }
			set { Set(ref m_typeOfJacobianEval, value); }
		}

		public bool OutputFileFlag
		{
			get { return m_bOutputFileFlag; }
			set { Set(ref m_bOutputFileFlag, value); }
		}

		public bool UseLinearAnalysis
		{
			get { return m_bUseLinearAnalysis; }
			set { Set(ref m_bUseLinearAnalysis, value); }
		}

		public bool UseNonLinearAnalysisWithoutRigidMode
		{
			get { return m_bUseNonLinearAnalysisWithoutRigidMode; }
			set { Set(ref m_bUseNonLinearAnalysisWithoutRigidMode, value); }
		}

		public SolvingType TypeForSolving
		{
			get { return m_typeForSolving; }
			set { Set(ref m_typeForSolving, value); }
		}
	}
}
