// Stand-in for the CAD kernel (outside program): facet-level face queries used for contact export.

namespace IXRANEX.Managed
{
	public interface IFaceInformation
	{
		/// <summary>Minimum distance to another face; arDirection = { normal of this face, normal of the other } (placed by mat / otherMat).</summary>
		double GetMinimumDistanceAndDirection(IFaceInformation other, TMatrix mat, TMatrix otherMat, ref VectorBase[] arDirection);

		/// <summary>Facet mesh: points, connectivity (indices into the points) and the number of points per facet.</summary>
		void GetPointAndConnectivity(ref VectorBase[] arPoint, ref int[] arConnectivity, ref int[] arCountPerFacet, Reference reference);
	}
}
