using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Per-document undo stack. Events pushed while an operation (or an OperationBase session)
	/// is open form one step; an event pushed outside is a step of its own. Registered add-ons
	/// run once when an undo, a redo or an operation step ends.
	/// The history itself is not saved with the document.
	/// </summary>
	public class HistoryManager
	{
		#region step
		/// <summary>
		/// With Merge set, Commit appends the events to the previous undo step instead of adding a
		/// new step.
		/// </summary>
		private class Step
		{
			public bool Merge;
			public List<HistoryEvent> Events = new List<HistoryEvent>();
		}
		#endregion

		#region private
		private List<Step> m_lstUndo;
		private List<Step> m_lstRedo;
		private Step m_current;
		private int m_nDepth;
		private List<object> m_lstAddon;
		private HistoryManagerState m_state;

		// OperationBase sessions are not bound to a document: managers that receive events during one
		// keep their step open until the session ends.
		private static int s_nSessionDepth;
		/// <summary>
		/// Taken from the outermost BeginSession only; nested sessions do not change it.
		/// </summary>
		private static bool s_bSessionMerge;
		private static List<HistoryManager> s_lstSessionManager = new List<HistoryManager>();
		#endregion

		#region constructor
		public HistoryManager()
		{
			Initialize();
		}

		private void Initialize()
		{
			m_lstUndo = new List<Step>();
			m_lstRedo = new List<Step>();
			m_lstAddon = new List<object>();
			m_current = null;
			m_nDepth = 0;
			m_state = HistoryManagerState.None;
		}
		#endregion

		#region properties
		public HistoryManagerState State
		{
			get { return m_state; }
		}
		#endregion

		#region add-on
		/// <summary>
		/// Registers an add-on; one of the same type is replaced.
		/// </summary>
		public void RegisterAddon(object addon)
		{
			// Matching uses IsInstanceOfType, so a registered subclass of the new add-on's type is
			// replaced too.
			object old = GetAddon(addon.GetType());
			if (old != null)
			{
				m_lstAddon.Remove(old);
			}
			m_lstAddon.Add(addon);
		}

		public object GetAddon(Type type)
		{
			foreach (object addon in m_lstAddon)
			{
				if (type.IsInstanceOfType(addon))
				{
					return addon;
				}
			}
			return null;
		}

		private void ProcessAddons(HistoryEventArgs args)
		{
			// Walks a copy so an add-on may register add-ons while running. Only ObjectBaseAddon
			// instances run, and one add-on's exception does not stop the rest.
			foreach (object addon in m_lstAddon.ToArray())
			{
				ObjectBaseAddon oba = addon as ObjectBaseAddon;
				if (oba != null)
				{
					try
					{
						oba.Run(this, args);
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.ToString());
					}
				}
			}
		}
		#endregion

		#region operation
		/// <summary>
		/// Opens an operation; operations nest, the outermost one forms the undo step.
		/// </summary>
		public void BeginOperation()
		{
			// During a session m_current may still hold uncommitted events added outside an
			// operation; they join this step.
			if (m_nDepth == 0 && m_current == null)
			{
				m_current = new Step();
				if (s_nSessionDepth > 0)
				{
					m_current.Merge = s_bSessionMerge;
				}
			}
			m_nDepth++;
		}

		/// <summary>
		/// Closes an operation; the outermost close records the step and runs the add-ons
		/// (inside an OperationBase session, when the session ends).
		/// </summary>
		public void EndOperation()
		{
			if (m_nDepth > 0)
			{
				// Extra closes are clamped at zero, and each one still commits or enlists the
				// step.
				m_nDepth--;
			}
			if (m_nDepth == 0)
			{
				if (s_nSessionDepth > 0)
				{
					// The commit waits for EndSession; the manager is listed only once.
					if (!s_lstSessionManager.Contains(this))
					{
						s_lstSessionManager.Add(this);
					}
				}
				else
				{
					Commit();
				}
			}
		}

		internal static void BeginSession(bool merge)
		{
			if (s_nSessionDepth == 0)
			{
				s_bSessionMerge = merge;
			}
			s_nSessionDepth++;
		}

		internal static void EndSession()
		{
			s_nSessionDepth--;
			if (s_nSessionDepth > 0)
			{
				return;
			}
			// Copy and clear first, so commits that enlist managers do not change the list being
			// walked.
			HistoryManager[] managers = s_lstSessionManager.ToArray();
			s_lstSessionManager.Clear();
			foreach (HistoryManager hm in managers)
			{
				// A manager with an open operation keeps its step; its own outermost EndOperation
				// commits it.
				if (hm.m_nDepth == 0)
				{
					hm.Commit();
				}
			}
		}

		/// <summary>
		/// True when an event may be recorded (nothing is being replayed or read).
		/// </summary>
		internal bool IsRecording
		{
			get { return m_state == HistoryManagerState.None; }
		}

		internal void AddEvent(HistoryEvent ev)
		{
			if (!IsRecording)
			{
				return;
			}
			if (m_current == null)
			{
				m_current = new Step();
				if (s_nSessionDepth > 0)
				{
					m_current.Merge = s_bSessionMerge;
				}
			}
			m_current.Events.Add(ev);
			// Outside an operation each event is a step of its own, unless a session holds the
			// step open.
			if (m_nDepth == 0)
			{
				if (s_nSessionDepth > 0)
				{
					if (!s_lstSessionManager.Contains(this))
					{
						s_lstSessionManager.Add(this);
					}
				}
				else
				{
					Commit();
				}
			}
		}

		private void Commit()
		{
			Step step = m_current;
			m_current = null;
			// An empty step leaves the redo list untouched.
			if (step == null || step.Events.Count == 0)
			{
				return;
			}
			ClearSteps(m_lstRedo);
			// A merged step with no earlier step becomes a step of its own.
			if (step.Merge && m_lstUndo.Count > 0)
			{
				m_lstUndo[m_lstUndo.Count - 1].Events.AddRange(step.Events);
			}
			else
			{
				m_lstUndo.Add(step);
			}
			// Add-ons run on every commit, merged or not.
			ProcessAddons(new HistoryEventArgs());
		}
		#endregion

		#region undo / redo
		public void Undo()
		{
			if (m_lstUndo.Count == 0)
			{
				return;
			}
			Step step = m_lstUndo[m_lstUndo.Count - 1];
			m_lstUndo.RemoveAt(m_lstUndo.Count - 1);
			HistoryEventArgs args = new HistoryEventArgs();
			m_state = HistoryManagerState.Undo;
			try
			{
				// Events are undone in reverse order of recording, and every DoUndo finishes
				// before any DoAfterUndo.
				for (int i = step.Events.Count - 1; i >= 0; i--)
				{
					step.Events[i].DoUndo(args);
				}
				for (int i = step.Events.Count - 1; i >= 0; i--)
				{
					step.Events[i].DoAfterUndo(args);
				}
				ProcessAddons(args);
			}
			finally
			{
				// Even when an event throws, recording resumes and the step moves to redo.
				m_state = HistoryManagerState.None;
				m_lstRedo.Add(step);
			}
		}

		public void Redo()
		{
			if (m_lstRedo.Count == 0)
			{
				return;
			}
			Step step = m_lstRedo[m_lstRedo.Count - 1];
			m_lstRedo.RemoveAt(m_lstRedo.Count - 1);
			HistoryEventArgs args = new HistoryEventArgs();
			m_state = HistoryManagerState.Redo;
			try
			{
				// Redo replays in recording order, with every DoRedo before any DoAfterRedo.
				foreach (HistoryEvent ev in step.Events)
				{
					ev.DoRedo(args);
				}
				foreach (HistoryEvent ev in step.Events)
				{
					ev.DoAfterRedo(args);
				}
				ProcessAddons(args);
			}
			finally
			{
				m_state = HistoryManagerState.None;
				m_lstUndo.Add(step);
			}
		}

		/// <summary>
		/// Discards the whole history (e.g. after a document is made or opened).
		/// </summary>
		public void Clear()
		{
			ClearSteps(m_lstUndo);
			ClearSteps(m_lstRedo);
		}

		private static void ClearSteps(List<Step> steps)
		{
			foreach (Step step in steps)
			{
				foreach (HistoryEvent ev in step.Events)
				{
					// A failing event is traced, and the remaining events are still cleared.
					try
					{
						ev.DoClear(false);
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex.ToString());
					}
				}
			}
			steps.Clear();
		}
		#endregion
	}
}
