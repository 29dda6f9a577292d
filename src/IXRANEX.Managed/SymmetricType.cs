namespace IXRANEX.Managed
{
	/// <summary>Side of a symmetric name ("…L"/"…R"); None and NonSymmetric both mean "no side".</summary>
	public enum SymmetricType
	{
		None = 0,
		NonSymmetric = None,
		Left = 1,
		Right = 2
	}
}
