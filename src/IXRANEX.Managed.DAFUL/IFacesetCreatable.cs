namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Body on which face sets can be created.</summary>
	public interface IFacesetCreatable
	{
	}
}
