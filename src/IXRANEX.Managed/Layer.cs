using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// A render layer of a document; objects are shown or hidden by the layer they are on.
	/// </summary>
	[Serializable]
	public class Layer
	{
		private string m_strName;
		private bool m_bVisible;

		internal Layer(string strName, bool bVisible)
		{
			m_strName = strName;
			m_bVisible = bVisible;
		}

		public string Name
		{
			get { return m_strName; }
		}

		public bool Visible
		{
			get { return m_bVisible; }
		}
	}
}
