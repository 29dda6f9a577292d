namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: temperature boundary target (thermal).</summary>
	public interface ITemperatureComponent
	{
	}
}
