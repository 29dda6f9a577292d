// Stand-in for the CAD kernel (outside program): a straight edge of a box body, with its colour id.
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.CAD
{
	/// <summary>One of the twelve edges of a box (4 along X, 4 along Y, 4 along Z).</summary>
	[Serializable]
	public class Edge : Topology
	{
		public Edge()
		{
		}

		internal Edge(Body body, int nIndex, int nColor)
			: base(body, nIndex, nColor)
		{
		}

		protected override string KindName
		{
			get { return "Edge"; }
		}

		/// <summary>Start and end point in the body's placement.</summary>
		internal VectorBase[] GetEnds()
		{
			return Body.GetEdgeEnds(Index);
		}

		/// <summary>Mid point and unit direction of the edge.</summary>
		public bool GetEdgePointAndDirection(ref VectorBase point, ref VectorBase direction)
		{
			VectorBase[] arEnd = GetEnds();
			point = (arEnd[0] + arEnd[1]) * 0.5;
			direction = CadMath.Unit(arEnd[1] - arEnd[0]);
			return !Body.Invalid;
		}

		/// <summary>
		/// Discretises a chain of edges into one polyline: each edge is turned to continue where the previous one
		/// ended, and cut into pieces no longer than dMaxLength (0 = no limit). Straight edges need no points for the
		/// chord tolerance or the angle. A closed chain repeats its first point at the end.
		/// </summary>
		public static List<VectorBase> GetPiecewiseCurve(List<Edge> lstEdge, double dTolerance, double dMaxLength, double dMaxAngle, ref bool bClosedLoop)
		{
			List<VectorBase> lstPoint = new List<VectorBase>();
			bClosedLoop = false;
			if (lstEdge == null || lstEdge.Count == 0)
			{
				return lstPoint;
			}

			List<VectorBase[]> lstEnd = new List<VectorBase[]>();
			double dScale = 0.0;
			foreach (Edge edge in lstEdge)
			{
				VectorBase[] arEnd = edge.GetEnds();
				lstEnd.Add(arEnd);
				dScale = Math.Max(dScale, CadMath.Length(arEnd[1] - arEnd[0]));
			}
			double dEps = Math.Max(dTolerance, 1e-9 * dScale);

			// the first edge starts at the end that does not touch the second
			if (lstEnd.Count > 1 && !Touches(lstEnd[0][1], lstEnd[1], dEps) && Touches(lstEnd[0][0], lstEnd[1], dEps))
			{
				lstEnd[0] = new VectorBase[] { lstEnd[0][1], lstEnd[0][0] };
			}

			VectorBase current = lstEnd[0][0];
			lstPoint.Add(new Vector(current));
			foreach (VectorBase[] arEnd in lstEnd)
			{
				VectorBase start = arEnd[0];
				VectorBase end = arEnd[1];
				if (CadMath.Length(end - current) < CadMath.Length(start - current))
				{
					start = arEnd[1];
					end = arEnd[0];
				}
				if (CadMath.Length(start - current) > dEps)
				{
					lstPoint.Add(new Vector(start)); // gap in the chain
				}
				double dLength = CadMath.Length(end - start);
				int nPiece = (dMaxLength > 0.0) ? Math.Max(1, (int)Math.Ceiling(dLength / dMaxLength - 1e-12)) : 1;
				for (int i = 1; i <= nPiece; i++)
				{
					lstPoint.Add(start + (end - start) * ((double)i / nPiece));
				}
				current = end;
			}

			if (lstPoint.Count > 2 && CadMath.Length(current - lstEnd[0][0]) <= dEps)
			{
				bClosedLoop = true;
				lstPoint[lstPoint.Count - 1] = new Vector(lstEnd[0][0]);
			}
			return lstPoint;
		}

		private static bool Touches(VectorBase point, VectorBase[] arEnd, double dEps)
		{
			return CadMath.Length(point - arEnd[0]) <= dEps || CadMath.Length(point - arEnd[1]) <= dEps;
		}
	}
}
