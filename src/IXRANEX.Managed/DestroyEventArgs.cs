using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Notification that a linked object is being destroyed.
	/// </summary>
	[Serializable]
	public class DestroyEventArgs : LinkEventArgs
	{
		private DestroyType m_type;

		public DestroyEventArgs(DestroyType type)
			: base(NotifyReason.LinkedObjectRemoving)
		{
			m_type = type;
		}

		public DestroyType Type
		{
			get { return m_type; }
		}
	}
}
