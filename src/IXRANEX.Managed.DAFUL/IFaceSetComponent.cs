namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: face set (load/contact region).</summary>
	public interface IFaceSetComponent
	{
	}
}
