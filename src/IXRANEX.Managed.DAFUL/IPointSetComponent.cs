namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Role: point set.</summary>
	public interface IPointSetComponent
	{
	}
}
