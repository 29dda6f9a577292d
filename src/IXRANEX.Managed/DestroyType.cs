namespace IXRANEX.Managed
{
	/// <summary>
	/// Kind of destruction carried by a DestroyEventArgs.
	/// </summary>
	public enum DestroyType
	{
		// plain destruction of an object (DestroyObject)
		Auto = 0,
		Complete = 1,
		// a referenced Variable was removed: replace it by a constant copy
		Remove = 2,
		DESTROY = Remove,
		Delete = Remove,
		Destroy = 3,
		Group = 4,
		LocalReferenceDestroyed = 5,
		AssignMaterial = 6,
		WithOwner = 7,
		WithoutOwner = 8,
	}
}
