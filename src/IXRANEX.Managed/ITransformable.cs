namespace IXRANEX.Managed
{
	/// <summary>Object that can be moved by a transform; CanBeTransformed may veto through the query.</summary>
	public interface ITransformable
	{
		void CanBeTransformed(QueryTransform query);
		void Transform(TMatrix matT);
	}
}
