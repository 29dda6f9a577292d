namespace IXRANEX.Managed
{
	/// <summary>Reference-frame entity (a named coordinate frame).</summary>
	public interface IDesignFrame
	{
	}
}
