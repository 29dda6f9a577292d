using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Payload of a link notification; may wrap the notification that caused it.
	/// </summary>
	[Serializable]
	public class LinkEventArgs : EventArgs
	{
		private NotifyReason m_reason;
		private LinkEventArgs m_inner;
		private object m_previousNotifier;

		public LinkEventArgs(NotifyReason reason)
		{
			m_reason = reason;
		}

		public LinkEventArgs(NotifyReason reason, LinkEventArgs inner, object previousNotifier)
		{
			m_reason = reason;
			m_inner = inner;
			m_previousNotifier = previousNotifier;
		}

		// the second argument is the original notification; only its chain (inner) is kept
		public LinkEventArgs(NotifyReason reason, LinkEventArgs inner, LinkEventArgs original, object previousNotifier)
			: this(reason, inner ?? original, previousNotifier)
		{
		}

		public NotifyReason Reason
		{
			get { return m_reason; }
		}

		public LinkEventArgs InnerEventArgument
		{
			get { return m_inner; }
		}

		public object PreviousEventNotifier
		{
			get { return m_previousNotifier; }
		}
	}
}
