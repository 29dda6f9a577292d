// Stand-in for the CAD kernel (outside program): the kernel's modelling session.
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.CAD
{
	/// <summary>
	/// Runs operations in a modelling session. Inside a session, body changes are collected and their
	/// notifications sent when the session is updated (UpdateSession) or ends; outside one they go at once.
	/// </summary>
	public static class Kernel
	{
		private static int s_nSessionDepth;
		private static List<KeyValuePair<ObjectBase, NotifyReason>> s_lstPending = new List<KeyValuePair<ObjectBase, NotifyReason>>();

		public static bool DoingSession()
		{
			return s_nSessionDepth > 0;
		}

		/// <summary>Runs the operation inside a session; the outermost session flushes the changes at its end.</summary>
		public static void RunSession(Action operation)
		{
			s_nSessionDepth++;
			try
			{
				operation();
			}
			finally
			{
				s_nSessionDepth--;
			}
			if (s_nSessionDepth == 0)
			{
				UpdateSession();
			}
		}

		/// <summary>Sends the notifications of the changes made so far.</summary>
		public static void UpdateSession()
		{
			while (s_lstPending.Count > 0)
			{
				List<KeyValuePair<ObjectBase, NotifyReason>> lst = new List<KeyValuePair<ObjectBase, NotifyReason>>(s_lstPending);
				s_lstPending.Clear();
				foreach (KeyValuePair<ObjectBase, NotifyReason> change in lst)
				{
					change.Key.raise_OnUpdate(change.Key, new LinkEventArgs(change.Value));
				}
			}
		}

		internal static void Notify(ObjectBase changed, NotifyReason reason)
		{
			if (!DoingSession())
			{
				changed.raise_OnUpdate(changed, new LinkEventArgs(reason));
				return;
			}
			KeyValuePair<ObjectBase, NotifyReason> change = new KeyValuePair<ObjectBase, NotifyReason>(changed, reason);
			if (!s_lstPending.Contains(change))
			{
				s_lstPending.Add(change);
			}
		}
	}
}
