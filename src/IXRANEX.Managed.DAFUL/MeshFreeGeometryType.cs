namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Geometry source of a mesh-free body (legacy per-body setting).</summary>
	public enum MeshFreeGeometryType
	{
		FEModalShape
	}
}
