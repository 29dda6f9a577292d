using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Notification that an object was renamed.
	/// </summary>
	[Serializable]
	public class NameChangedEventArgs : LinkEventArgs
	{
		private string m_strOldName;

		public NameChangedEventArgs(string oldName)
			: base(NotifyReason.NameChanged)
		{
			m_strOldName = oldName;
		}

		public string OldName
		{
			get { return m_strOldName; }
		}
	}
}
