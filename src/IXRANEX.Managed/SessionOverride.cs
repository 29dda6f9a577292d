using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Session settings that a document overrides for the operations run on it.
	/// </summary>
	public class SessionOverride
	{
	}
}
