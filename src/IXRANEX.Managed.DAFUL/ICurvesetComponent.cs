namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: curve set.</summary>
	public interface ICurvesetComponent
	{
	}
}
