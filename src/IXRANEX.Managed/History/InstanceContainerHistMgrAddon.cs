using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on of a document that holds instance containers: keeps the set of container
	/// document files that are open, so history records of a closed file can tell it is gone.
	/// </summary>
	public class InstanceContainerHistMgrAddon
	{
		private static HashSet<string> s_setOpenFile = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public InstanceContainerHistMgrAddon()
		{
		}

		/// <summary>
		/// A document file was opened.
		/// </summary>
		public static void OpenInstanceContainer(string documentFilePath)
		{
			if (!string.IsNullOrEmpty(documentFilePath))
			{
				s_setOpenFile.Add(documentFilePath);
			}
		}

		/// <summary>
		/// A document file was closed.
		/// </summary>
		internal static void CloseInstanceContainer(string documentFilePath)
		{
			if (!string.IsNullOrEmpty(documentFilePath))
			{
				s_setOpenFile.Remove(documentFilePath);
			}
		}

		public static bool IsOpenInstanceContainer(string documentFilePath)
		{
			return !string.IsNullOrEmpty(documentFilePath) && s_setOpenFile.Contains(documentFilePath);
		}
	}
}
