using System;
using IXRANEX.Managed.History;

namespace IXRANEX.Managed.Operation
{
	/// <summary>
	/// A user operation: StartSessionAndWait runs Execute synchronously as one undo step.
	/// </summary>
	public abstract class OperationBase
	{
		public abstract void Execute();

		public virtual string Name
		{
			get { return GetType().Name; }
		}

		/// <summary>
		/// True: the step joins the previous undo step instead of making its own.
		/// </summary>
		public virtual bool IsHistoryMerge
		{
			get { return false; }
		}

		public bool SkipClearTemporaryLinkContainer
		{
			get;
			set;
		}

		public static void StartSessionAndWait(OperationBase op)
		{
			HistoryManager.BeginSession(op.IsHistoryMerge);
			try
			{
				CAD.Kernel.RunSession(op.Execute);
			}
			finally
			{
				HistoryManager.EndSession();
			}
		}
	}
}
