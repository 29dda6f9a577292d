/*
 * Checks attribute classes against old files and their value rules: a DFG option read back as a
 * geometry representation, DFG values that refuse negatives, the defaults of the two facet
 * refinement kinds, and eigenvalue auto-shift by file version. ReopenAsVersion saves a document
 * and overwrites the version string in the saved bytes, so Document.Open reads the file as one
 * written by that version.
 */
using System;
using System.IO;
using System.Text;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using Xunit;

#pragma warning disable 618 // AttributeDFGOption is obsolete: it only comes from old files

namespace VMAppCore.Tests
{
	public class AttributeTests
	{
		private static SolidBody NewBody(out SubSystemDocument doc)
		{
			doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0"));
			return (SolidBody)doc.FindLocal("b1");
		}

		/// <summary>Saves doc and reopens it as a file written by the given program version.</summary>
		private static SubSystemDocument ReopenAsVersion(SubSystemDocument doc, string strVersion)
		{
			string strPath = TestHost.TempFile(".dfs");
			doc.Save(strPath);
			// the version string leads the file; same length, so the bytes are replaced in place
			Encoding latin1 = Encoding.GetEncoding(28591);
			byte[] arData = File.ReadAllBytes(strPath);
			// Latin-1 maps every byte to exactly one char, so the char index of
			// Document.CurrentVersion in the decoded text is also its byte offset; only its first
			// occurrence is overwritten.
			latin1.GetBytes(strVersion).CopyTo(arData, latin1.GetString(arData).IndexOf(Document.CurrentVersion, StringComparison.Ordinal));
			File.WriteAllBytes(strPath, arData);
			return (SubSystemDocument)Document.Open(strPath, false);
		}

		[Fact]
		public void DFGOptionOfOldFileBecomesGeometryRepresentation()
		{
			SolidBody body = NewBody(out SubSystemDocument doc);
			body.Attributes.Add("DFGOption", new AttributeDFGOption(new Variable("256"), new Variable("0.5"), new Variable("10.0"),
				new Variable("2.0"), false, true, true, false, true, true));

			SolidBody reopened = (SolidBody)TestHost.Reopen(doc).FindLocal("b1");
			Assert.False(reopened.Attributes.ContainsKey("DFGOption"));
			AttributeGeometryRepresentation geo = (AttributeGeometryRepresentation)reopened.Attributes["GeometryRepresentation"];
			// Five values come back though the DFG option was given four; the fifth, surface
			// tolerance, is expected to read as 0.0.
			Assert.Equal(new[] { "256", "0.5", "10.0", "2.0", "0.0" }, new[] { geo.MaximumGridLine.String,
				geo.MaximumFacetSize.String, geo.SurfaceAngularTolerance.String, geo.FacetAspectRatio.String, geo.SurfaceTolerance.String });
			Assert.Equal(new[] { true, true, false, true, false, false, false },
				new[] { geo.UseMaximumGridLine, geo.UseMaximumFacetSize, geo.UseSurfaceAngularTolerance, geo.UseFacetAspectRatio,
				geo.UseGRID_TO_EDGES, geo.UseFaceOption, geo.UseDefaultValues });
		}

		[Fact]
		public void NegativeDFGValueIsRejectedAndRemovedVariableBecomesConstant()
		{
			AttributeDFGOption dfg = new AttributeDFGOption();
			Variable varSize = dfg.MaximumFacetSize;
			varSize.Value = 3.0;
			// A rejected negative throws DFException and keeps the value held before: 3.0 here,
			// and the default 15.0 for the angular tolerance below.
			Assert.Throws<DFException>(() => varSize.Value = -1.0);
			Assert.Equal(3.0, varSize.Value);
			Assert.Throws<DFException>(() => dfg.SurfaceAngularTolerance.Value = -0.5);
			Assert.Equal(15.0, dfg.SurfaceAngularTolerance.Value);

			// A Remove destroy event on the variable, as when it is deleted, makes the option put
			// in a new variable that keeps the last value, 3.0.
			varSize.raise_OnUpdate(varSize, new DestroyEventArgs(DestroyType.Remove));
			Assert.NotSame(varSize, dfg.MaximumFacetSize);
			Assert.Equal(3.0, dfg.MaximumFacetSize.Value);
		}

		[Fact]
		public void GeometryRepresentationDefaultsKeepUseFlagsFacetRefinementDefaultsReset()
		{
			AttributeGeometryRepresentation geo = new AttributeGeometryRepresentation();
			AttributeFacetRefinement facet = new AttributeFacetRefinement();
			foreach (AttributeFacetRefinementBase attr in new AttributeFacetRefinementBase[] { geo, facet })
			{
				Assert.Equal("512", attr.MaximumGridLine.String);
				Assert.True(attr.UseGRID_TO_EDGES && attr.UseDefaultValues && !attr.UseMaximumGridLine);
				attr.MaximumGridLine.String = "64";
				attr.UseMaximumGridLine = true;
				// SetDefaultValue(null) resets the grid line value to 512 in both. The asserts
				// after the loop show that the flags differ: the geometry representation keeps
				// UseMaximumGridLine on and clears GRID_TO_EDGES, while facet refinement restores
				// both flags to their defaults.
				attr.SetDefaultValue(null);
				Assert.Equal("512", attr.MaximumGridLine.String);
			}
			Assert.True(geo.UseMaximumGridLine);
			Assert.False(geo.UseGRID_TO_EDGES);
			Assert.False(facet.UseMaximumGridLine);
			Assert.True(facet.UseGRID_TO_EDGES);
		}

		[Theory]
		[InlineData("5.10", false)]
		[InlineData("6.30", true)]
		public void EigenvalueAutoShiftOffForFilesBeforeVersion6(string strVersion, bool bAuto)
		{
			AttributeEigenvalueAnalysisParameter attr = new AttributeEigenvalueAnalysisParameter();
			// A file from 5.10 leaves auto shift and auto penalty off; one from 6.30 turns both
			// on.
			attr.InitializeForShiftValue(ReopenAsVersion(TestHost.NewAssembly(), strVersion));
			Assert.Equal(bAuto, attr.EigenParameter.IsUseAutoShift);
			Assert.Equal(bAuto, attr.EigenParameter.IsUseAutoPenalty);
		}
	}
}
