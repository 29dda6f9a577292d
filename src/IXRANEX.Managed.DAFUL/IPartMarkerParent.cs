namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Solid body that can own part markers.</summary>
	public interface IPartMarkerParent
	{
	}
}
