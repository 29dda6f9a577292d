/*
 * Checks how assembly, part and hidden documents are created, reopened and migrated from older
 * layouts, and how they are copied through templates and data blocks. Most tests build a document
 * with TestHost and change it. They then pass it through TestHost.Reopen, SaveTemplate and
 * LoadTemplate, or GetData and SetData, and compare the result. MoveToOldCategory rewrites the
 * private category map so a new document looks like an old file before it is reopened. The culture
 * is switched between writing and reading a data block to show that numbers survive a change of
 * decimal separator. SetData's failures are matched against resource text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Utility;
using Xunit;
using CadBody = IXRANEX.Managed.CAD.Body;

namespace VMAppCore.Tests
{
	public class DocumentTests
	{
		[Fact]
		public void NewAssemblyHoldsGroundGravityAndGeneralConfiguration()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			Assert.IsType<Ground>(doc["Body"].Single());
			Assert.Equal("General", doc.ActiveSimulationConfiguration.ConfigName);
			// Gravity defaults to standard gravity along negative Y.
			Assert.Equal(-9.80665, doc.Gravity.Vector.Y, 6);
		}

		[Fact]
		public void NewPartHasLinearStaticConfigurationAndMassDefaults()
		{
			PartDocument doc = TestHost.NewPart();
			Assert.Single(doc.Configurations);
			// Part defaults are density 7830, mass 1, and unit principal inertia with zero
			// products.
			Assert.Equal(7830.0, doc.MassPropertyInfo.Density.Value, 6);
			Assert.Equal(1.0, doc.MassPropertyInfo.Mass.Value, 6);
			Assert.Equal(new[] { 1.0, 1.0, 1.0, 0.0, 0.0, 0.0 }, doc.MassPropertyInfo.MomentOfInertiaValue);
		}

		[Fact]
		public void AssemblyReopensWithBodiesSettingsAndConfiguration()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("box 1 2 3 0 0 0"));
			doc.IncrementTime = 0.25;
			// Reopen round-trips the document; every check below reads only from the reopened
			// copy.
			SubSystemDocument opened = TestHost.Reopen(doc);
			Assert.IsType<Ground>(opened.Find("/Ground"));
			Assert.NotNull(((SolidBody)opened.Find("/box")).Property.Geometry.Material);
			// Exactly one configuration survives, and it is the active one.
			Assert.Same(opened.Configurations.Single(), opened.ActiveSimulationConfiguration);
			Assert.Equal("General", opened.ActiveSimulationConfiguration.ConfigName);
			Assert.Equal(0.25, opened.IncrementTime);
		}

		[Fact]
		public void ReopenedAssemblyKeepsEveryCadBodyReferenceOfAPlacedPart()
		{
			// Places a part with three CAD bodies in an assembly; after reopening, all three
			// reference bodies must still be on the instance.
			AssembledBody body = BodyTests.Place(out PartDocument part, "b1 1 1 1 0 0 0", "b2 1 1 1 2 0 0", "b3 1 1 1 4 0 0");
			SubSystemDocument opened = TestHost.Reopen((SubSystemDocument)body.Document);
			AssembledBody reopened = opened["Body"].OfType<AssembledBody>().Single();
			Assert.Equal(3, reopened.Instance.References.OfType<IXRANEX.Managed.CAD.ReferenceBody>().Count());
		}

		[Fact]
		public void PartReopensWithBodyMassPropertyAndConfiguration()
		{
			PartDocument doc = TestHost.NewPart();
			doc.ImportCAD(TestHost.Boxes("plate 1 1 1 0 0 0"));
			doc.MaxDistance = 2.5;
			PartDocument opened = TestHost.Reopen(doc);
			Assert.NotNull(opened["Body"].OfType<CadBody>().Single().Material);
			Assert.Equal(7830.0, opened.MassPropertyInfo.Density.Value, 6);
			Assert.Equal(2.5, opened.MaxDistance);
			Assert.True(opened.Gravity.Hide);
			Assert.Equal(IXRANEX.Managed.Simulation.Configuration.Simulation.LinearStatic, opened.ActiveSimulationConfiguration.TypeOfSimulation);
		}

		/// <summary>Makes the document look like an old file: the objects of category strNew are held under strOld.</summary>
		private static void MoveToOldCategory(Document3D doc, string strNew, string strOld)
		{
			// The category map is private, so reflection reaches it. The list under strNew moves
			// to the strOld key and strNew is dropped; the indexer throws KeyNotFoundException if
			// strNew has no entry.
			FieldInfo field = typeof(Document3D).GetField("m_dicCategory", BindingFlags.Instance | BindingFlags.NonPublic);
			var dic = (Dictionary<string, LinkedList<Child<ObjectBase, LinkContainer.Update>>>)field.GetValue(doc);
			dic[strOld] = dic[strNew];
			dic.Remove(strNew);
		}

		private static SetFace AddFaceSet(Document3D doc, string strName)
		{
			SetFace set = new SetFace(strName);
			set.Initialize(doc.InitialConvertFactor);
			doc.Add(set);
			return set;
		}

		[Fact]
		public void AssemblyOpenMigratesOldCategoriesConfigurationsAndMaterial()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("box 1 1 1 0 0 0"));
			SolidBody body = (SolidBody)doc.Find("/box");
			body.Attributes.Add("DFGOption", new AttributeDFGOption());
			ObjectBase material = doc["Material"].Single();
			// The body loses its material and the only material is removed, so the reopened
			// document has to supply a default material itself; together with Steel that makes two
			// materials.
			body.Property.Geometry.Material = null;
			doc.Remove(material);
			// an ordinary material is no default one
			IXRANEX.Managed.Material.ISO steel = new IXRANEX.Managed.Material.ISO("Steel");
			steel.Initialize(doc.InitialConvertFactor);
			doc.Add(steel);
			AddFaceSet(doc, "FS");
			// The face set goes under the old ContactGeometry key; reopening must bring it back as
			// Region, placed right after NodalBody.
			MoveToOldCategory(doc, "Region", "ContactGeometry");
			// A clone named General gives a second configuration with a name already in use; only
			// one survives reopening.
			doc.AddConfiguration(doc.ActiveSimulationConfiguration.Clone("General"));
			var beams = new IXRANEX.Managed.DAFUL.Beam.BeamGroup { Name = "Beams" };
			doc.Add(beams);
			beams.AddObject(body);

			SubSystemDocument opened = TestHost.Reopen(doc);
			List<string> lstCategory = opened.Categories.ToList();
			Assert.DoesNotContain("ContactGeometry", lstCategory);
			Assert.Equal("Region", lstCategory[lstCategory.IndexOf("NodalBody") + 1]);
			Assert.Equal("FS", ((SetFace)opened["Region"].Single()).Name);
			Assert.Single(opened.Configurations);
			SolidBody openedBody = (SolidBody)opened.Find("/box");
			Assert.Equal(2, opened["Material"].Count());
			Assert.Same(opened.GetDefaultMaterial(false), openedBody.Property.Geometry.Material);
			Assert.IsType<AttributeGeometryRepresentation>(openedBody.Attributes["GeometryRepresentation"]);
			Assert.True(openedBody.Attributes.ContainsKey("RigidOnly"));
		}

		[Fact]
		public void PartOpenMigratesOldCategoriesIntoRegionAndMeshFreeElement()
		{
			PartDocument doc = TestHost.NewPart();
			doc.ImportCAD(TestHost.Boxes("plate 1 1 1 0 0 0"));
			doc["Body"].OfType<CadBody>().Single().Attributes.Add("DFGOption", new AttributeDFGOption());
			AddFaceSet(doc, "FS");
			// FS goes under ContactGeometry first. Load is added after that, so the Region list
			// then holds only Load, and Load goes under FEConstraint. Reopening sends FS to Region
			// and Load to MeshFreeElement.
			MoveToOldCategory(doc, "Region", "ContactGeometry");
			AddFaceSet(doc, "Load");
			MoveToOldCategory(doc, "Region", "FEConstraint");

			PartDocument opened = TestHost.Reopen(doc);
			List<string> lstCategory = opened.Categories.ToList();
			Assert.DoesNotContain("ContactGeometry", lstCategory);
			Assert.DoesNotContain("FEConstraint", lstCategory);
			// In a part, Region comes right after Body in the category order.
			Assert.Equal("Region", lstCategory[lstCategory.IndexOf("Body") + 1]);
			Assert.Equal("FS", ((SetFace)opened["Region"].Single()).Name);
			Assert.Equal("Load", ((SetFace)opened["MeshFreeElement"].Single()).Name);
			Assert.True(opened["Body"].OfType<CadBody>().Single().Attributes.ContainsKey("GeometryRepresentation"));
		}

		[Fact]
		public void TemplateXmlCarriesFaceSetAndDisabledEntitiesIntoFreshAssembly()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("box 1 1 1 0 0 0"));
			SolidBody body = (SolidBody)doc.Find("/box");
			// The next line sets the set's FacetRefinement tolerance to 20, a value that must come
			// back from the template.
			SetFace set = AddFaceSet(doc, "FS");
			((AttributeFacetRefinement)set.Attributes["FacetRefinement"]).SurfaceAngularTolerance.String = "20";
			doc.Add(new SetCurveForEdges("CS"));
			// Both disabled entities must be disabled in the fresh document too, making two
			// entries in its active configuration.
			doc.SetEnable(body, false);
			doc.SetEnable(set, false);
			string strPath = TestHost.TempFile(".xml");
			doc.SaveTemplate(strPath);

			SubSystemDocument fresh = TestHost.NewAssembly();
			// The fresh assembly gets a box of the same name, so the disabled /box checked below
			// exists there.
			fresh.ImportCAD(TestHost.Boxes("box 1 1 1 0 0 0"));
			fresh.LoadTemplate(strPath);
			SetFace copy = fresh["Region"].OfType<SetFace>().Single();
			Assert.Equal("CS", fresh["Region"].OfType<SetCurveForEdges>().Single().Name);
			Assert.Equal("FS", copy.Name);
			Assert.Equal(20.0, ((AttributeFacetRefinement)copy.Attributes["FacetRefinement"]).SurfaceAngularTolerance.Value);
			Assert.False(fresh.IsEnabled(copy));
			Assert.False(fresh.IsEnabled(fresh.Find("/box")));
			Assert.Equal(2, fresh.ActiveSimulationConfiguration.DisableEntities.Length);
		}

		[Fact]
		public void DataBlockCarriesAssemblyAndPartSettingsIntoAnotherDocument()
		{
			SubSystemDocument asm = TestHost.NewAssembly();
			asm.Gravity.Vector = new Vector(0, 0, -9.8);
			asm.UseIncrementTime = true;
			asm.IncrementTime = 0.125;
			SubSystemDocument asmCopy = TestHost.NewAssembly();
			asmCopy.SetData(GetData(asm));
			Assert.Equal(-9.8, asmCopy.Gravity.Vector.Z, 6);
			Assert.True(asmCopy.UseIncrementTime);
			Assert.Equal(0.125, asmCopy.IncrementTime);
			// a comma culture reads back the block it wrote, and so does a dot culture
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				// This block is written under de-DE, then read once under de-DE and once under
				// en-US.
				XmlElement block = GetData(asm);
				asmCopy = TestHost.NewAssembly();
				asmCopy.SetData(block);
				Assert.Equal(-9.8, asmCopy.Gravity.Vector.Z, 6);
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
				asmCopy = TestHost.NewAssembly();
				asmCopy.SetData(block);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.Equal(-9.8, asmCopy.Gravity.Vector.Z, 6);
			Assert.Equal(0.125, asmCopy.IncrementTime);

			PartDocument part = TestHost.NewPart();
			part.MaxDistance = 2.5;
			// User mass type, mass 3.5 and mass centre (1, 2, 3); the copy must report the same
			// type, the same mass and a centre Y of 2.
			part.MassPropertyInfo.SolidPropertyType = PartDocument.MassPropertyType.User;
			part.MassPropertyInfo.Mass = new Variable("3.5");
			part.MassPropertyInfo.MassCenter = new TransformPointAndOrientation(new PointExpression(new Vector(1, 2, 3)), new OrientationMatrix());
			PartDocument partCopy = TestHost.NewPart();
			partCopy.SetData(GetData(part));
			Assert.Equal(2.5, partCopy.MaxDistance);
			Assert.Equal(PartDocument.MassPropertyType.User, partCopy.MassPropertyInfo.SolidPropertyType);
			Assert.Equal(3.5, partCopy.MassPropertyInfo.Mass.Value);
			Assert.Equal(2.0, partCopy.MassPropertyInfo.MassCenter.Position.Y);
		}

		private static XmlElement GetData(Document3D doc)
		{
			// A detached element of a throwaway XmlDocument receives the document's settings.
			XmlElement element = new XmlDocument().CreateElement("DocumentData");
			doc.GetData(element);
			return element;
		}

		/// <summary>
		/// Each row leaves out a bit more of a valid block. Assembly rows have no gravity, two
		/// gravity values, a non-number, then no increment time with and without
		/// use_increment_time. Part rows have no max distance, a non-number, no MassProperty, then
		/// no Density. The exception type is not fixed, so only the message is compared.
		/// </summary>
		[Theory]
		[InlineData(false, "<D/>", "ID_MSG_XmlAttributeOfGravityIsNull")]
		[InlineData(false, "<D gravity='0, -9.8'/>", "ID_MSG_LengthOfGravityInformationIsNotThree")]
		[InlineData(false, "<D gravity='0, g, 0'/>", "ID_MSG_GravityValuesAreNotNumber")]
		[InlineData(false, "<D gravity='0, 0, 0'/>", "ID_MSG_XmlAttributeOfIncrementTime")]
		[InlineData(false, "<D gravity='0, 0, 0' use_increment_time='true'/>", "ID_MSG_XmlAttributeOfIncrementTime")]
		[InlineData(true, "<D/>", "ID_MSG_XmlAttributeOfMaxDistanceIsNull")]
		[InlineData(true, "<D max_distance='far'/>", "ID_MSG_MaxDistanceIsNotNumber")]
		[InlineData(true, "<D max_distance='1'/>", "ID_MSG_XmlNodeOfMassPropertyIsNull")]
		[InlineData(true, "<D max_distance='1'><MassProperty/></D>", "ID_MSG_XmlNodeOfDensityIsNull")]
		public void SetDataRejectsIncompleteBlock(bool bPart, string strXml, string strMessageId)
		{
			Document3D doc = bPart ? (Document3D)TestHost.NewPart() : TestHost.NewAssembly();
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(strXml);
			Exception ex = Assert.ThrowsAny<Exception>(() => doc.SetData(xmlDoc.DocumentElement));
			// The expected text is looked up by the same message id in the resource table.
			Assert.Equal(Resource.GetText(strMessageId), ex.Message);
		}

		/// <summary>A hidden document as the host derives one.</summary>
		private class HiddenTestDocument : HiddenDocument
		{
			public HiddenTestDocument()
				: base(DocumentCore.Create())
			{
			}

			public Canvas Canvas
			{
				// Exposes the protected canvas so the drawn axes can be inspected.
				get { return m_canvas; }
			}
		}

		[Fact]
		public void HiddenDocumentHasGeneralConfigurationAndDrawsAxesOnSetData()
		{
			HiddenTestDocument doc = new HiddenTestDocument();
			// The hidden document has no bodies, not even ground, yet it holds one General
			// configuration.
			doc.PostMakeDocument(new DocCreateAnalysisInfo());
			Assert.Empty(doc["Body"]);
			Assert.Equal("General", doc.Configurations.Single().ConfigName);

			// The axis length follows IconSize: once SetData runs, the first line of each axis
			// ends 2.0 along that axis.
			doc.IconSize = 2.0;
			doc.SetData(GetData(TestHost.NewAssembly()));
			// The Z sub-canvas holds three lines.
			Canvas z = doc.Canvas.SubCanvases.Single(c => c.Name == "Z");
			Assert.Equal(3, z.Lines.Count);
			Assert.Equal(2.0, z.Lines[0].To.Z, 6);
			Assert.Equal(2.0, doc.Canvas.SubCanvases.Single(c => c.Name == "X").Lines[0].To.X, 6);
			// with no target design the search goes on into the document
			SetFace set = AddFaceSet(doc, "FS");
			Assert.Same(set, doc.FindLocal("FS"));
		}
	}
}
