namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Spline entity (a spline used by a material cannot be deleted).</summary>
	public interface ISpline
	{
	}
}
