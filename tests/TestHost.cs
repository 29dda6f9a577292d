using System;
using System.IO;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD;
using IXRANEX.Managed.DAFUL;
using Xunit;

// The model layer is single-threaded (the host's UI thread): history sessions, CAD-kernel sessions and
// the new-configuration list are process-wide statics, so test classes must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VMAppCore.Tests
{
	/// <summary>Does the host's part for the tests: category file, new documents, save and reopen, CAD boxes.</summary>
	internal static class TestHost
	{
		static TestHost()
		{
			string strCategories = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Categories.txt");
			SubSystemDocument.InitializeCategoryInfo(strCategories);
			PartDocument.InitializeCategoryInfo(strCategories);
		}

		public static SubSystemDocument NewAssembly()
		{
			var doc = new SubSystemDocument(DocumentCore.Create());
			doc.PostMakeDocument(new DocCreateAnalysisInfo());
			return doc;
		}

		public static PartDocument NewPart()
		{
			var doc = new PartDocument(DocumentCore.Create());
			doc.PostMakeDocument(new DocCreateAnalysisInfo());
			return doc;
		}

		public static T Reopen<T>(T doc) where T : Document
		{
			string strPath = TempFile(".dfs");
			doc.Save(strPath);
			return (T)Document.Open(strPath, false);
		}

		/// <summary>CAD bodies read from box lines "name sx sy sz x y z [colours]".</summary>
		public static BuilderImport[] Boxes(params string[] arLine)
		{
			string strPath = TempFile(".box");
			File.WriteAllLines(strPath, arLine);
			return BuilderImport.Read(strPath);
		}

		public static string TempFile(string strExtension)
		{
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + strExtension);
		}
	}
}
