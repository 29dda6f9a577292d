namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Body on which markers can be created.</summary>
	public interface IMarkerCreatable
	{
	}
}
