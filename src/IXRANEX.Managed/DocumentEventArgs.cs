using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Payload of the document's navigator events: the model-navigator XML of the object (or a key string).
	/// </summary>
	public class DocumentEventArgs : EventArgs
	{
		private string m_strNavigatorXml;

		public DocumentEventArgs(string strNavigatorXml)
		{
			m_strNavigatorXml = strNavigatorXml;
		}

		public string NavigatorXml
		{
			get { return m_strNavigatorXml; }
		}
	}
}
