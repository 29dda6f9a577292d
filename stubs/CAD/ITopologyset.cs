// Stand-in for the CAD kernel (outside program): marks an entity that is a set of kernel topology.

namespace IXRANEX.Managed
{
	public interface ITopologyset
	{
	}
}
