// Stand-in for the CAD kernel (outside program): a set of kernel topology keys registered with the document.
using System;

namespace IXRANEX.Managed
{
	public interface IObjectSet
	{
		int GetCount();

		UIntPtr GetElementKey(int nIndex);

		Type GetElementType();
	}
}
