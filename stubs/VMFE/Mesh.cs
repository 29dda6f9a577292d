// Stand-in for the plug-in assembly VMFE: its FE mesh, looked up by name when the assembly picks references.
using System;

namespace IXRANEX.Managed.DAFUL.FE
{
	/// <summary>The mesh of a nodal body (the elements themselves are not part of the stand-in).</summary>
	[Serializable]
	public class Mesh : SubEntity
	{
	}
}
