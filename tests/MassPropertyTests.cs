/*
 * Checks the mass properties of imported CAD boxes in assemblies and parts: volume, mass, inertia
 * and centre from density 7830, the Solid, Density and User mass types, recalculation on replace,
 * undo and redo, and bounding boxes. A box is given as its name, its size along x, y and z, then
 * its lowest corner, as the asserted centres show: a box 2 wide at 0 has its centre at 1. Import
 * returns all solid bodies in the document after each import.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class MassPropertyTests
	{
		private static SolidBody[] Import(SubSystemDocument doc, params string[] arBox)
		{
			doc.ImportCAD(TestHost.Boxes(arBox));
			// Returns every solid body in the document, not just the ones just imported.
			return doc["Body"].OfType<SolidBody>().ToArray();
		}

		[Fact]
		public void CadImportMakesOneSolidBodyPerBox()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody[] arBody = Import(doc, "Plate 2 1 0.5 0 0 0", "Pin 1 1 1 5 0 0");
			Assert.Equal(new[] { "Plate", "Pin" }, arBody.Select(b => b.Name));
			SolidBodyProperty prop = arBody[0].Property;
			Assert.Equal(SolidBodyProperty.MassPropertyType.Solid, prop.SolidPropertyType);
			Assert.Equal(7830.0, prop.Geometry.Material.DensityValue, 6);
			// A 2 x 1 x 0.5 box has volume 1, so its mass equals the density 7830.
			Assert.Equal(1.0, prop.Volume, 9);
			Assert.Equal(7830.0, prop.Mass.Value, 6);
			// Ixx = m(y² + z²)/12 = 7830 * (1 + 0.25) / 12, and Izz = m(x² + y²)/12 = 7830 * (4 +
			// 1) / 12.
			Assert.Equal(7830.0 * (1 + 0.25) / 12, prop.MomentOfInertia[0].Value, 6);
			Assert.Equal(7830.0 * (4 + 1) / 12, prop.MomentOfInertia[2].Value, 6);
			Assert.Equal(1.0, prop.CenterMarker.Transformation.TransformationMatrix[0, 3], 9);
			Assert.Equal(5.5, arBody[1].Property.CenterMarker.Transformation.TransformationMatrix[0, 3], 9);
			// An empty string means no body was flagged.
			Assert.Equal(string.Empty, doc.CheckMassPropForCADImport());
		}

		[Fact]
		public void MassPropertiesCalculatedUnderACommaCultureReadBackUnderAnother()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// The masses are worked out while the culture writes decimal commas, then read
				// back under en-US after reopening.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				Import(doc, "Plate 2 1 0.5 0 0 0");
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				SolidBody body = TestHost.Reopen(doc)["Body"].OfType<SolidBody>().Single();
				Assert.Equal(7830.0 * (1 + 0.25) / 12, body.Property.MomentOfInertia[0].Value, 6);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ImportNamesBodiesAndDisablesThoseWithoutVolume()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Import(doc, "Pin 1 1 1 0 0 0");
			SolidBody[] arBody = Import(doc, "Pin 1 1 1 2 0 0", "Flat 1 1 0 0 0 0");
			// a taken name gives way to a generated one
			Assert.Equal(new[] { "Pin", "SolidBody_001", "Flat" }, arBody.Select(b => b.Name));
			// GetImportCADBody returns only the bodies of the last import.
			Assert.Equal(new[] { arBody[1], arBody[2] }, doc.GetImportCADBody());
			Assert.Equal("These bodies have no volume: Flat", doc.CheckMassPropForCADImport());
			// disabled in the active simulation configuration
			Assert.False(doc.ActiveSimulationConfiguration.IsEnabled(arBody[2]));
			Assert.True(arBody[1].Enabled);
			// An empty import throws.
			Assert.ThrowsAny<Exception>(() => doc.ImportCAD(new BuilderImport[0]));
		}

		[Fact]
		public void ReplaceRecalculatesSolidMassButKeepsUserMass()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody[] arBody = Import(doc, "Plate 1 1 1 0 0 0", "Pin 1 1 1 5 0 0");
			SolidBodyProperty user = arBody[0].Property;
			// A User body keeps both its mass of 5 and its centre x of 0.5 from the old 1 x 1 x 1
			// box. The Solid body Pin takes on the new 2 x 1 x 1 box: mass 2 * 7830 and centre 5 +
			// 1 = 6.
			user.SolidPropertyType = SolidBodyProperty.MassPropertyType.User;
			user.Mass.Value = 5.0;

			doc.ReplaceCADBody(TestHost.Boxes("Plate 2 1 1 0 0 0", "Pin 2 1 1 5 0 0"));
			Assert.Equal(5.0, user.Mass.Value, 9);
			Assert.Equal(0.5, user.CenterMarker.Transformation.TransformationMatrix[0, 3], 9);
			SolidBodyProperty solid = arBody[1].Property;
			Assert.Equal(2 * 7830.0, solid.Mass.Value, 6);
			Assert.Equal(6.0, solid.CenterMarker.Transformation.TransformationMatrix[0, 3], 9);
		}

		[Fact]
		public void DensityTypeTakesBodyDensityAndSolidTypeTheMaterial()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBodyProperty prop = Import(doc, "Plate 2 1 1 0 0 0")[0].Property;
			// Under Solid type the body's own density is ignored and the material gives the mass:
			// 2 * 7830.
			prop.Density.Value = 1000.0;
			Assert.Equal(2 * 7830.0, prop.Mass.Value, 6);

			prop.SolidPropertyType = SolidBodyProperty.MassPropertyType.Density;
			prop.Density.Value = 2000.0;
			// Under Density type the mass is 2000 * volume 2 = 4000, Ixx = 4000 * (1 + 1)/12 and
			// Iyy = 4000 * (4 + 1)/12.
			Assert.Equal(4000.0, prop.Mass.Value, 6);
			Assert.Equal(4000.0 * 2 / 12, prop.MomentOfInertia[0].Value, 6);
			Assert.Equal(4000.0 * 5 / 12, prop.MomentOfInertia[1].Value, 6);
		}

		[Fact]
		public void PartMassIsRecalculatedAfterAddUndoAndRedo()
		{
			PartDocument doc = TestHost.NewPart();
			PartDocument.MassProperty mp = doc.MassPropertyInfo;
			// a body without volume does not count
			doc.ImportCAD(TestHost.Boxes("A 2 1 1 0 0 0", "Flat 1 1 0 9 9 9"));
			// Only A counts: 2 * 7830 = 15660.
			Assert.Equal(15660.0, mp.MassValue, 6);
			doc.ImportCAD(TestHost.Boxes("B 1 1 1 4 0 0"));
			// A: 15660 kg centred at x=1, B: 7830 kg at x=4.5 -> centre at x=13/6
			Assert.Equal(23490.0, mp.MassValue, 6);
			Assert.Equal(13.0 / 6, mp.MassCenterPositionValue.X, 9);
			// Iyy is each box's own term plus the parallel-axis shift from x = 13/6. A contributes
			// 15660 * 5/12 + 15660 * (7/6)², and B contributes 7830 * 2/12 + 7830 * (7/3)². Ixx
			// has no shift: 15660 * 2/12 + 7830 * 2/12 = 3915.
			double dIyy = 15660.0 * 5 / 12 + 7830.0 * 2 / 12 + 15660.0 * 49 / 36 + 7830.0 * 49 / 9;
			Assert.Equal(new[] { 3915.0, dIyy, dIyy, 0.0, 0.0, 0.0 }, mp.MomentOfInertiaValue.Select(d => Math.Round(d, 6)));

			// Undo takes B away and restores 15660 at x = 1; redo brings B back.
			doc.HistoryManager.Undo();
			Assert.Equal(15660.0, mp.MassValue, 6);
			Assert.Equal(1.0, mp.MassCenterPositionValue.X, 9);
			doc.HistoryManager.Redo();
			Assert.Equal(23490.0, mp.MassValue, 6);
		}

		[Fact]
		public void PartMassTypesAndEmptyPart()
		{
			PartDocument doc = TestHost.NewPart();
			PartDocument.MassProperty mp = doc.MassPropertyInfo;
			doc.ImportCAD(TestHost.Boxes("A 2 1 1 0 0 0"));
			// Density type gives 1000 * volume 2 = 2000.
			mp.SolidPropertyType = PartDocument.MassPropertyType.Density;
			mp.Density.Value = 1000.0;
			Assert.Equal(2000.0, mp.MassValue, 6);

			mp.SolidPropertyType = PartDocument.MassPropertyType.User;
			mp.Mass.Value = 3.0;
			// User type keeps mass 3 even though the new box is larger.
			doc.ReplaceCADBody(TestHost.Boxes("A 4 1 1 0 0 0"));
			Assert.Equal(3.0, mp.MassValue, 9);

			// without bodies the part falls back to mass 1 and unit inertia
			mp.SolidPropertyType = PartDocument.MassPropertyType.Solid;
			doc.Delete(doc["Body"].Single());
			Assert.Equal(1.0, mp.MassValue, 9);
			Assert.Equal(new[] { 1.0, 1.0, 1.0, 0.0, 0.0, 0.0 }, mp.MomentOfInertiaValue);
		}

		[Fact]
		public void BoundingBoxIsMeasuredInTheGivenOrReferenceFrame()
		{
			PartDocument doc = TestHost.NewPart();
			// An empty part gives a box of zero size.
			Assert.Equal(new double[3], CADOperation.CalcBoundingBox(doc, null));
			doc.ImportCAD(TestHost.Boxes("A 2 1 0.5 3 3 3"));
			// The result is extents, not corners: the box at (3, 3, 3) still measures 2, 1, 0.5.
			Assert.Equal(new[] { 2.0, 1.0, 0.5 }, CADOperation.CalcBoundingBox(doc, null));

			// a frame turned 90 degrees about Z
			TMatrix mat = new TMatrix();
			mat[0, 0] = mat[1, 1] = 0.0;
			mat[0, 1] = -1.0;
			mat[1, 0] = 1.0;
			DesignFrame frame = new DesignFrame("F");
			frame.Transformation = new TransformMatrix(mat);
			// In a frame turned 90° about Z the x and y extents swap to 1, 2, 0.5; rounding hides
			// the round-off of the turned frame.
			Assert.Equal(new[] { 1.0, 2.0, 0.5 }, CADOperation.CalcBoundingBox(doc, frame).Select(d => Math.Round(d, 9)));
			// With no frame passed, the document's ReferenceFrame is used.
			doc.ReferenceFrame = frame;
			Assert.Equal(new[] { 1.0, 2.0, 0.5 }, CADOperation.CalcBoundingBox(doc, null).Select(d => Math.Round(d, 9)));
		}

		[Fact]
		public void GroundTakesReplacedGeometryAndReopensWithCentreAtOrigin()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Ground ground = doc["Body"].OfType<Ground>().Single();
			// A body built from a box is added straight to the ground, and replace resizes it to
			// the box 2 high from z = -2, so its lower bound becomes -2.
			Body geom = new Body(TestHost.Boxes("Floor 4 4 1 0 0 -1")[0]);
			ground.Property.AddGeom(geom);
			doc.ReplaceCADBody(TestHost.Boxes("Floor 4 4 2 0 0 -2"));
			Vector min = new Vector(), max = new Vector();
			geom.GetBoundingBox(new TMatrix(), ref min, ref max);
			Assert.Equal(-2.0, min.Z, 9);

			TMatrix mat = new TMatrix();
			mat[0, 3] = 1.0;
			// The ground's centre is moved to x = 1 before saving, yet after reopening it is back
			// at 0, and the ground holds one builder.
			ground.Property.CenterMarker.Transformation = new TransformMatrix(mat);
			Ground reopened = TestHost.Reopen(doc)["Body"].OfType<Ground>().Single();
			Assert.Equal(0.0, reopened.Property.CenterMarker.Transformation.Position.X, 9);
			Assert.Single(reopened.GetBuilder());
		}
	}
}
