namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Body that can be a member of a chain (multi-object).</summary>
	public interface IChainable
	{
	}
}
