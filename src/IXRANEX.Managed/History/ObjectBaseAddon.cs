using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on that collects object keys during a step and processes them once when the step ends.
	/// </summary>
	public class ObjectBaseAddon
	{
		private List<UIntPtr> m_lstKey;

		public ObjectBaseAddon()
		{
			m_lstKey = new List<UIntPtr>();
		}

		/// <summary>
		/// Keys collected in the current step (a copy).
		/// </summary>
		public IEnumerable<UIntPtr> List
		{
			get { return m_lstKey.ToArray(); }
		}

		public void AddEntity(UIntPtr key)
		{
			if (!m_lstKey.Contains(key))
			{
				m_lstKey.Add(key);
			}
		}

		/// <summary>
		/// Processes the collected keys; the base forgets them.
		/// </summary>
		protected virtual void Process(object sender, HistoryEventArgs args)
		{
			m_lstKey.Clear();
		}

		internal void Run(object sender, HistoryEventArgs args)
		{
			if (m_lstKey.Count > 0)
			{
				Process(sender, args);
			}
		}
	}
}
