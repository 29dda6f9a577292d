using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using IXRANEX.Managed.Simulation;
using Xunit;

namespace VMAppCore.Tests
{
	public class ObjectModelTests
	{
		[Fact]
		public void DestroyedBodyDestroysItsFaceSetAndLeavesTheDisableList()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("box 1 1 1 0 0 0"));
			SolidBody body = (SolidBody)doc.Find("/box");
			SetFace set = new SetFace("FS");
			set.Initialize(doc.InitialConvertFactor);
			set.ParentBody = body;
			set.AddFace(body.Property.Geometry.Faces[0]);
			doc.Add(set);
			doc.SetEnable(body, false);

			Assert.True(doc.Delete(body));
			Assert.Null(doc.Find("/box"));
			Assert.Empty(doc["Region"]);
			Assert.Empty(doc.ActiveSimulationConfiguration.DisableEntities);
		}

		[Fact]
		public void GroundAndDefaultMaterialAreNotDeleted()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			ObjectBase ground = doc.Find("Ground");
			ObjectBase material = (ObjectBase)doc.GetDefaultMaterial();
			Assert.False(doc.Delete(ground));
			Assert.False(doc.Delete(material));
			Assert.Same(ground, doc.Find("Ground"));
			Assert.Contains(material, doc["Material"]);
		}

		[Fact]
		public void RenamedBodyChangesFullNamesOfItAndItsMarkers()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("box 1 1 1 0 0 0"));
			SolidBody body = (SolidBody)doc.Find("/box");
			Assert.True(doc.RenameEntity(body, "crank"));
			Assert.Equal("/crank", body.FullName);
			Assert.Equal("/crank/" + body.Property.CenterMarker.Name, body.Property.CenterMarker.FullName);
			Assert.Same(body, doc.Find("/crank"));
			Assert.False(doc.RenameEntity(body, "Ground"));
		}

		[Fact]
		public void AttributeValuesSurviveConfigurationClone()
		{
			Configuration config = TestHost.NewAssembly().ActiveSimulationConfiguration;
			config.Attributes.Add("FacetRefinement", new AttributeFacetRefinement(new Variable("0.5"), new Variable("20.0"), new Variable("2.0"), true, false, true, false, true));
			config.Attributes.Add("MaxPenetration", new AttributeMaxPenetration(new Variable("0.01")));
			config.Attributes.Add("SurfaceOption", new AttributeSurfaceOption(new Variable("0.2"), SurfaceSmoothing.SMOOTHING));

			Configuration copy = config.Clone("Copy");
			AttributeFacetRefinement facet = (AttributeFacetRefinement)copy.Attributes["FacetRefinement"];
			Assert.Equal(20.0, facet.SurfaceAngularTolerance.Value);
			Assert.False(facet.UseSurfaceAngularTolerance);
			Assert.Equal(0.01, ((AttributeMaxPenetration)copy.Attributes["MaxPenetration"]).Value.Value);
			AttributeSurfaceOption surface = (AttributeSurfaceOption)copy.Attributes["SurfaceOption"];
			Assert.Equal(0.2, surface.HalfThickness.Value);
			Assert.Equal(SurfaceSmoothing.SMOOTHING, surface.SurfaceSmoothingType);
		}

		[Fact]
		public void TypesThatADocumentDoesNotHoldAreNotRead()
		{
			// an attribute entry of another type is skipped like an unknown one
			Configuration config = TestHost.NewAssembly().ActiveSimulationConfiguration;
			config.Attributes.Add("MaxPenetration", new AttributeMaxPenetration(new Variable("0.01")));
			StringWriter writer = new StringWriter();
			new XmlSerializer(config.GetType()).Serialize(writer, config);
			string strXml = writer.ToString().Replace("<Attribute key=\"MaxPenetration\"",
				"<Attribute key=\"Exception\" type=\"System.Exception\"><Exception /></Attribute><Attribute key=\"MaxPenetration\"");
			Configuration copy = config.DeserializeConfiguration(strXml);
			Assert.Equal(0.01, ((AttributeMaxPenetration)copy.Attributes["MaxPenetration"]).Value.Value);
			Assert.False(copy.Attributes.ContainsKey("Exception"));

			// a document file that holds a value of another type is not opened
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.Attributes.Add("Version", new AttributeValue<Version>(new Version(1, 2)));
			Assert.Null(TestHost.Reopen(doc));
		}
	}
}
