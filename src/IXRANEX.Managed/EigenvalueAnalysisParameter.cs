using System;
using System.Runtime.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Eigenvalue solver options (held by AnalysisParameterEigenvalue and AttributeEigenvalueAnalysisParameter).
	/// </summary>
	[Serializable]
	public class EigenvalueAnalysisParameter : Simulation.ParameterBase
	{
		[OptionalField]
		private bool m_bIsUseAutoShift = true;
		[OptionalField]
		private bool m_bIsUseAutoPenalty = true;
		// false when read from a file written before the auto options existed
		[OptionalField]
		private bool m_bHasAutoOption = true;

		public EigenvalueAnalysisParameter()
		{
		}

		public bool IsUseAutoShift
		{
			get { return m_bIsUseAutoShift; }
			set { Set(ref m_bIsUseAutoShift, value); }
		}

		public bool IsUseAutoPenalty
		{
			get { return m_bIsUseAutoPenalty; }
			set { Set(ref m_bIsUseAutoPenalty, value); }
		}

		/// <summary>
		/// After a binary load: options missing from an older file take their defaults.
		/// </summary>
		public void OnDeserializationAttribute()
		{
			if (!m_bHasAutoOption)
			{
				m_bIsUseAutoShift = true;
				m_bIsUseAutoPenalty = true;
				m_bHasAutoOption = true;
			}
		}
	}
}
