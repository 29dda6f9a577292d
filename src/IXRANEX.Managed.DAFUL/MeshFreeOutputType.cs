namespace IXRANEX.Managed.DAFUL
{
	/// <summary>What the mesh-free geometry output is for.</summary>
	public enum MeshFreeOutputType
	{
		Analyze
	}
}
