namespace IXRANEX.Managed.Operation
{
	/// <summary>
	/// The operation for which a picked object is resolved to the object to select.
	/// </summary>
	public enum OperationTypeForSelection
	{
		Find,
		MakeMesh,
		MakeDesignPoint
	}
}
