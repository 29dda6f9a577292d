// Stand-in for the CAD kernel (outside program): face queries of a set of faces.

namespace IXRANEX.Managed
{
	public interface IFaceSetInformation : IFaceInformation
	{
		double GetMinimumDistance(IFaceInformation other, TMatrix mat, TMatrix otherMat);
	}
}
