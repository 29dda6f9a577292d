namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Virtual member / compound point whose rename is forwarded to its markers.</summary>
	public interface ICompPt
	{
	}
}
