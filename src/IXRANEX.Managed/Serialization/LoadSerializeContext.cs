using System.Collections.Generic;

namespace IXRANEX.Managed.Serialization
{
	/// <summary>
	/// State of the binary load in progress: the version of each file being opened (innermost on top).
	/// </summary>
	public static class LoadSerializeContext
	{
		private static Stack<string> g_stkOpeningFileVersionInfo = new Stack<string>();

		public static Stack<string> OpeningFileVersionInfo
		{
			get { return g_stkOpeningFileVersionInfo; }
		}
	}
}
