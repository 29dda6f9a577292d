// Stand-in for the plug-in assembly VMFE: its nodal (FE) body, looked up by name when the assembly picks references.
using System;

namespace IXRANEX.Managed.DAFUL.FE
{
	/// <summary>A flexible body of FE nodes, placed as an instance of its document (the FE model is not part of the stand-in).</summary>
	[Serializable]
	public class NodalBody : InstanceContainer
	{
	}
}
