namespace IXRANEX.Managed
{
	/// <summary>Axis index of a vector or a matrix row.</summary>
	public enum Coordinate
	{
		X = 0,
		Y = 1,
		Z = 2
	}
}
