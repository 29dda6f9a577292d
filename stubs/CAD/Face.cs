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
		internal VectorBase[] GetCorners()
		{
			return Body.GetFaceCorners(Index);
		}

		public bool GetPointAndDirectionFromFacet(ref VectorBase point, ref VectorBase normal)
		{
			// centroid and normal of the first facet (triangle 0-1-2)
			VectorBase[] arCorner = GetCorners();
			point = (arCorner[0] + arCorner[1] + arCorner[2]) * (1.0 / 3.0);
			normal = CadMath.PolygonNormal(arCorner);
			return !Body.Invalid;
		}

		/// <summary>Point at the face parameters (u, v) in [0,1]² and the outward normal.</summary>
		public bool GetPointAndDirection(ref VectorBase point, ref VectorBase normal, double dU, double dV)
		{
			VectorBase[] arCorner = GetCorners();
			point = arCorner[0] + ((arCorner[1] - arCorner[0]) * dU + (arCorner[3] - arCorner[0]) * dV);
			normal = CadMath.PolygonNormal(arCorner);
			return !Body.Invalid;
		}

		/// <summary>Default contact penetration depth: 1% of the face diagonal.</summary>
		public bool GetDefaultMaxPenetration(ref double dMaxPenetration)
		{
			VectorBase[] arCorner = GetCorners();
			double dDiagonal = CadMath.Length(arCorner[2] - arCorner[0]);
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
			// only a set of faces asks a face, and only about another face
			VectorBase[] arThis = Place(GetCorners(), mat);
			VectorBase[] arOther = Place(((Face)other).GetCorners(), otherMat);
			arDirection = new VectorBase[] { CadMath.PolygonNormal(arThis), CadMath.PolygonNormal(arOther) };
			return CadMath.PolygonPolygon(arThis, arOther);
		}

		public void GetPointAndConnectivity(ref VectorBase[] arPoint, ref int[] arConnectivity, ref int[] arCountPerFacet, Reference reference)
		{
			// a set of faces asks without a reference
			arPoint = GetCorners();
			arConnectivity = new int[] { 0, 1, 2, 0, 2, 3 };
			arCountPerFacet = new int[] { 3, 3 };
		}

		#endregion

		private static VectorBase[] Place(VectorBase[] arPoint, TMatrix mat)
		{
			return Array.ConvertAll(arPoint, p => (VectorBase)CadMath.Point(mat, p));
		}
	}
}
