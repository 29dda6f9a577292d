namespace IXRANEX.Managed.Material
{
	/// <summary>Material of a CAD body; raises NotifyReason.Mass when its density changes.</summary>
	public interface IMaterial
	{
		double DensityValue
		{
			get;
		}
	}
}
