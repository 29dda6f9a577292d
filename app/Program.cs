/*
 * Command-line tool that loads category definitions, opens or builds a document, prints one line
 * per listed object and the active configuration name, then saves. The arguments are an optional
 * leading --part flag, then an optional input path and a required output path. Extensions pick the
 * route: .xml means template, .box means CAD import, anything else a document file. Exit codes are
 * 2 for bad usage, 1 for an input that cannot be opened, and 0 for success.
 */
using System;
using System.IO;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD;
using IXRANEX.Managed.DAFUL;

namespace DafulStart
{
	/// <summary>
	/// The host's part: creates or opens a document, prints its model navigator and active configuration, saves it.
	/// Usage: DafulStart [--part] [input.dfs|input.xml|input.box] output(.dfs|.xml)
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			bool bPart = args.Length > 0 && args[0] == "--part";
			int nFirst = bPart ? 1 : 0;
			// Only the arguments after the flag count. For example "--part out.dfs" gives nFirst 1
			// and one positional, so there is no input and a new part is made; three positionals
			// fail.
			if (args.Length - nFirst < 1 || args.Length - nFirst > 2)
			{
				Console.Error.WriteLine("Usage: DafulStart [--part] [input.dfs|input.xml|input.box] output(.dfs|.xml)");
				return 2;
			}
			// Categories.txt is looked up beside the executable, not in the working directory, and
			// it is loaded for both document classes before any document exists.
			string strCategories = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Categories.txt");
			SubSystemDocument.InitializeCategoryInfo(strCategories);
			PartDocument.InitializeCategoryInfo(strCategories);

			string strInput = args.Length - nFirst == 2 ? args[nFirst] : null;
			string strOutput = args[args.Length - 1];
			Document3D doc = OpenOrCreate(strInput, bPart);
			if (doc == null)
			{
				Console.Error.WriteLine("Cannot open " + strInput);
				return 1;
			}

			foreach (string strCategory in doc.Categories)
			{
				foreach (ObjectBase ob in doc[strCategory])
				{
					INavigatorItem item = ob as INavigatorItem;
					// Objects without navigator information fall back to their full name plus
					// runtime type; empty results print nothing.
					string strInfo = item == null ? ob.FullName + " (" + ob.GetType() + ")" : item.GetModelNavigatorInformation();
					if (!string.IsNullOrEmpty(strInfo))
					{
						Console.WriteLine(strCategory + ": " + strInfo);
					}
				}
			}
			Console.WriteLine("Active configuration: " + ((DocumentAnalysis)doc).ActiveSimulationConfiguration.ConfigName);

			if (IsTemplate(strOutput))
			{
				doc.SaveTemplate(strOutput);
			}
			else
			{
				doc.Save(strOutput);
			}
			Console.WriteLine("Saved " + strOutput);
			return 0;
		}

		private static Document3D OpenOrCreate(string strInput, bool bPart)
		{
			// .xml and .box inputs are not opened directly; they are loaded into a freshly created
			// document below.
			if (strInput != null && !IsTemplate(strInput) && !strInput.EndsWith(".box", StringComparison.OrdinalIgnoreCase))
			{
				return Document.Open(strInput, true) as Document3D;
			}
			Document3D doc = bPart ? (Document3D)new PartDocument(DocumentCore.Create()) : new SubSystemDocument(DocumentCore.Create());
			doc.PostMakeDocument(new DocCreateAnalysisInfo());
			if (strInput == null)
			{
				return doc;
			}
			if (IsTemplate(strInput))
			{
				doc.LoadTemplate(strInput);
			}
			else
			{
				doc.ImportCAD(BuilderImport.Read(strInput));
			}
			return doc;
		}

		private static bool IsTemplate(string strPath)
		{
			return strPath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase);
		}
	}
}
