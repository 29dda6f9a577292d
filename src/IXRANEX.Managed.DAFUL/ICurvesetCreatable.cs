namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Body on which curve sets can be created.</summary>
	public interface ICurvesetCreatable
	{
	}
}
