using System;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Levels of a mesh-free analysis and which of them are used (legacy setting kept for old files).</summary>
	[Serializable]
	public class MeshFreeAnalysisLevelGroup
	{
		/// <summary>One analysis level.</summary>
		[Serializable]
		public class Level
		{
			public bool UseThisLevel { get; set; }
		}

		private Level[] m_arLevel;

		public MeshFreeAnalysisLevelGroup(int nLevelCount)
		{
			m_arLevel = new Level[nLevelCount];
			for (int i = 0; i < nLevelCount; i++)
			{
				m_arLevel[i] = new Level();
			}
		}

		public Level this[int index]
		{
			get { return m_arLevel[index]; }
		}
	}
}
