/*
 * Declares a serializable attribute for mesh-free geometry output; its constructor takes size,
 * angle and aspect-ratio limits with their use flags, node, element and surface output flags, and
 * an output type.
 */
using System;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Output settings of a mesh-free geometry (legacy per-body setting).</summary>
	[Serializable]
	public class AttributeMeshFreeGeometryOutputProperty : AttributeBase
	{
		public AttributeMeshFreeGeometryOutputProperty(Variable maxSize, Variable angleTolerance, Variable aspectRatio,
			bool bUseMaxSize, bool bUseAngleTolerance, bool bUseAspectRatio, bool bOutputNode, bool bOutputElement, bool bOutputSurface,
			MeshFreeOutputType outputType)
		{
		}
	}
}
