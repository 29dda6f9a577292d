// Stand-in for the CAD kernel (outside program): face queries of a patch set (answers distance questions itself).

namespace IXRANEX.Managed
{
	public interface IPatchSetInformation : IFaceInformation
	{
	}
}
