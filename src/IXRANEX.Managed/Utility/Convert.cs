using System;

namespace IXRANEX.Managed.Utility
{
	/// <summary>
	/// Numeric conversion settings.
	/// </summary>
	public static class Convert
	{
		/// <summary>
		/// Number of significant digits used when values are rounded for comparisons.
		/// </summary>
		public static int SignificantFigure
		{
			get { return 6; }
		}
	}
}
