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

		internal Layer(string strName)
		{
			m_strName = strName;
		}

		public string Name
		{
			get { return m_strName; }
		}
	}
}
