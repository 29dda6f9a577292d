namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Entity that lives as a child item of another entity (part marker).</summary>
	public interface IChildItem
	{
	}
}
