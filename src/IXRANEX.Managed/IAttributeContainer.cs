namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that carries a string-keyed attribute collection.
	/// </summary>
	public interface IAttributeContainer
	{
		/// <summary>
		/// No setter: the collection cannot be replaced through this interface.
		/// </summary>
		AttributeCollection Attributes { get; }
	}
}
