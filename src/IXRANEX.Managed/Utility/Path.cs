using System;

namespace IXRANEX.Managed.Utility
{
	/// <summary>
	/// File path helpers.
	/// </summary>
	public static class Path
	{
		/// <summary>
		/// Absolute path of strRelative, taken relative to the folder strBaseDir (an absolute strRelative is returned normalised).
		/// </summary>
		public static string GetAbsolutePath(string strRelative, string strBaseDir)
		{
			if (string.IsNullOrEmpty(strRelative))
			{
				return strRelative;
			}
			if (System.IO.Path.IsPathRooted(strRelative) || string.IsNullOrEmpty(strBaseDir))
			{
				return System.IO.Path.GetFullPath(strRelative);
			}
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(strBaseDir, strRelative));
		}
	}
}
