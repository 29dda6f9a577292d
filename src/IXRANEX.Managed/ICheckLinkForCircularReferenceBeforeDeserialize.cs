namespace IXRANEX.Managed
{
	/// <summary>
	/// Marks objects whose links are checked for circular references before deserialization.
	/// </summary>
	public interface ICheckLinkForCircularReferenceBeforeDeserialize
	{
	}
}
