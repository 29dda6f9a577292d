using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Old and new event cores of a reference that is replaced when a sub-document is swapped;
	/// sent as the notifier so that link holders rebind from the old object to the new one.
	/// </summary>
	public class ChangeRefData
	{
		private ObjectEventCore m_oldLink;
		private ObjectEventCore m_newLink;

		public ChangeRefData()
		{
		}

		public ObjectEventCore OldLink
		{
			get { return m_oldLink; }
			set { m_oldLink = value; }
		}

		public ObjectEventCore NewLink
		{
			get { return m_newLink; }
			set { m_newLink = value; }
		}
	}
}
