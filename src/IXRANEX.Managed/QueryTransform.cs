namespace IXRANEX.Managed
{
	/// <summary>A pending transform asked of a set of objects (see ITransformable.CanBeTransformed).</summary>
	public class QueryTransform
	{
	}
}
