using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Notification that an object (with its owned children) was added to a document.
	/// </summary>
	[Serializable]
	public class AddToDocEventArgs : EventArgs
	{
		private Document m_doc;

		public AddToDocEventArgs(Document doc)
		{
			m_doc = doc;
		}

		public Document Document
		{
			get { return m_doc; }
		}
	}
}
