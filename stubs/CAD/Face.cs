// Stand-in for the CAD kernel (outside program): a planar face of a box body, with its colour id and facet mesh.
using System;

namespace IXRANEX.Managed.CAD
{
	/// <summary>One of the six faces of a box (index order -X +X -Y +Y -Z +Z); its facets are two triangles.</summary>
	[Serializable]
	public class Face : Topology, IFaceInformation
	{
		public Face()
		{
		}

		internal Face(Body body, int nIndex, int nColor)
			: base(body, nIndex, nColor)
		{
		}

		protected override string KindName
		{
			get { return "Face"; }
		}

		/// <summary>Corners in the body's placement, counter-clockwise seen from outside.</summary>
		internal double[][] GetCorners()
		{
			return Body.GetFaceCorners(Index);
		}

		public bool GetPointAndDirectionFromFacet(ref VectorBase point, ref VectorBase normal)
		{
			// centroid and normal of the first facet (triangle 0-1-2)
			double[][] arCorner = GetCorners();
			double[] centroid = CadMath.Scale(CadMath.Add(CadMath.Add(arCorner[0], arCorner[1]), arCorner[2]), 1.0 / 3.0);
			point = CadMath.ToVector(centroid);
			normal = CadMath.ToVector(CadMath.PolygonNormal(arCorner));
			return !Body.Invalid;
		}

		/// <summary>Point at the face parameters (u, v) in [0,1]² and the outward normal.</summary>
		public bool GetPointAndDirection(ref VectorBase point, ref VectorBase normal, double dU, double dV)
		{
			double[][] arCorner = GetCorners();
			double[] p = CadMath.Add(arCorner[0], CadMath.Add(CadMath.Scale(CadMath.Sub(arCorner[1], arCorner[0]), dU),
				CadMath.Scale(CadMath.Sub(arCorner[3], arCorner[0]), dV)));
			point = CadMath.ToVector(p);
			normal = CadMath.ToVector(CadMath.PolygonNormal(arCorner));
			return !Body.Invalid;
		}

		/// <summary>Default contact penetration depth: 1% of the face diagonal.</summary>
		public bool GetDefaultMaxPenetration(ref double dMaxPenetration)
		{
			double[][] arCorner = GetCorners();
			double dDiagonal = CadMath.Length(CadMath.Sub(arCorner[2], arCorner[0]));
			if (dDiagonal <= 0.0)
			{
				return false;
			}
			dMaxPenetration = 0.01 * dDiagonal;
			return true;
		}

		#region IFaceInformation

		public double GetMinimumDistanceAndDirection(IFaceInformation other, TMatrix mat, TMatrix otherMat, ref VectorBase[] arDirection)
		{
			Face otherFace = other as Face;
			if (otherFace == null)
			{
				// a set of faces answers for itself; its directions come back in its order
				double dDistance = other.GetMinimumDistanceAndDirection(this, otherMat, mat, ref arDirection);
				if (arDirection != null && arDirection.Length == 2)
				{
					arDirection = new VectorBase[] { arDirection[1], arDirection[0] };
				}
				return dDistance;
			}

			double[][] arThis = Place(GetCorners(), mat);
			double[][] arOther = Place(otherFace.GetCorners(), otherMat);
			arDirection = new VectorBase[] { CadMath.ToVector(CadMath.PolygonNormal(arThis)), CadMath.ToVector(CadMath.PolygonNormal(arOther)) };
			return CadMath.PolygonPolygon(arThis, arOther);
		}

		public void GetPointAndConnectivity(ref VectorBase[] arPoint, ref int[] arConnectivity, ref int[] arCountPerFacet, Reference reference)
		{
			double[][] arCorner = GetCorners();
			if (reference != null)
			{
				arCorner = Place(arCorner, reference.FullTransformation);
			}
			arPoint = new VectorBase[4];
			for (int i = 0; i < 4; i++)
			{
				arPoint[i] = CadMath.ToVector(arCorner[i]);
			}
			arConnectivity = new int[] { 0, 1, 2, 0, 2, 3 };
			arCountPerFacet = new int[] { 3, 3 };
		}

		#endregion

		private static double[][] Place(double[][] arPoint, TMatrix mat)
		{
			if (mat == null)
			{
				return arPoint;
			}
			double[][] arPlaced = new double[arPoint.Length][];
			for (int i = 0; i < arPoint.Length; i++)
			{
				arPlaced[i] = CadMath.Point(mat, arPoint[i]);
			}
			return arPlaced;
		}
	}
}
