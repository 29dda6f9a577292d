// Stand-in for the native document core of the host application: hands out the handle (nuint docCore) that a document is created with.
using System.Threading;

namespace IXRANEX.Managed
{
	public static class DocumentCore
	{
		private static long g_lLastHandle = 0;

		/// <summary>
		/// Creates a native document core and returns its handle (never zero).
		/// </summary>
		public static nuint Create()
		{
			return (nuint)Interlocked.Increment(ref g_lLastHandle);
		}
	}
}
