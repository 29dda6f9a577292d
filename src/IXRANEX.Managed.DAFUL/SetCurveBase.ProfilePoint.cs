using System;
using System.Collections.Generic;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	public partial class SetCurveBase
	{
		/// <summary>Points of the 2D contact profile (GetPoints); closed when the last point repeats the first,
		/// and then the repeated point is not counted.</summary>
		public virtual int GetProfilePoint(ref bool bCloseLoop, ref List<VectorBase> lst)
		{
			// lst is always replaced by a new list, so it is never null on return.
			lst = new List<VectorBase>();
			VectorBase[] arPoint = this.GetPoints();
			if (arPoint != null)
			{
				lst.AddRange(arPoint);
			}
			int count = lst.Count;
			// A single point never closes. For A, B, C, A the loop is closed and 3 is returned.
			bCloseLoop = (count > 1) && (lst[0] == lst[count - 1]);
			return bCloseLoop ? count - 1 : count;
		}
	}
}
