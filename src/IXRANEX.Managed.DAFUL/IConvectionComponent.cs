namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: convection region (thermal).</summary>
	public interface IConvectionComponent
	{
	}
}
