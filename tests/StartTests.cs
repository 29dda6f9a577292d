using System;
using System.IO;
using Xunit;

namespace VMAppCore.Tests
{
	public class StartTests
	{
		private static string Run(params string[] args)
		{
			TextWriter old = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Assert.Equal(0, DafulStart.Program.Main(args));
			}
			finally
			{
				Console.SetOut(old);
			}
			return output.ToString();
		}

		[Fact]
		public void NewAssemblyIsPrintedSavedAndReopened()
		{
			string strFirst = TestHost.TempFile(".dfs");
			string strNew = Run(strFirst);
			Assert.Contains("name=\"Ground\"", strNew);
			Assert.Contains("Active configuration: General", strNew);

			string strReopened = Run(strFirst, TestHost.TempFile(".xml"));
			Assert.Contains("name=\"Ground\"", strReopened);
			Assert.Contains("MAT1", strReopened);
		}

		[Fact]
		public void PartFromCadFileListsItsBodies()
		{
			string strBox = TestHost.TempFile(".box");
			File.WriteAllText(strBox, "b1 1 1 1 0 0 0\n");
			string strOutput = Run("--part", strBox, TestHost.TempFile(".dfs"));
			Assert.Contains("Body: /", strOutput);
			Assert.Contains("Active configuration: Part", strOutput);
		}
	}
}
