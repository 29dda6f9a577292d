/*
 * Exposes a read-only ReferenceType string and declares no other members.
 */
using VMObjBase;
using IXRANEX.Managed.Utility;
using IXRANEX.Managed.CAD;

namespace IXRANEX.Managed
{
	public interface IArgument
	{
		string ReferenceType
		{
			get;
		}
	}
}
