namespace IXRANEX.Managed
{
	/// <summary>
	/// Marks an object that a hidden document was opened to design.
	/// </summary>
	public interface IOpenDesigner
	{
	}
}
