namespace IXRANEX.Managed
{
	/// <summary>Expression evaluation switches.</summary>
	public class Expression
	{
		/// <summary>Suspends re-evaluation of expressions during a bulk import.</summary>
		public static bool g_bSkipUpdate = false;
	}
}
