// Stand-in for the host's plug-in loading: a type lookup "<type>, <plug-in>" of a plug-in assembly named below is
// answered with this assembly, which holds the stand-in types of those plug-ins.
using System;
using System.Reflection;

namespace IXRANEX.Managed
{
	internal static class PlugIns
	{
		private static readonly string[] g_arPlugIn = { "VMDBeamGroup" };
		private static bool g_bLoaded = false;

		/// <summary>Makes the plug-in assemblies findable by name (once).</summary>
		public static void Load()
		{
			if (g_bLoaded)
			{
				return;
			}
			g_bLoaded = true;
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
		}

		private static System.Reflection.Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			string strName = new AssemblyName(args.Name).Name;
			return Array.IndexOf(g_arPlugIn, strName) >= 0 ? typeof(PlugIns).Assembly : null;
		}
	}
}
