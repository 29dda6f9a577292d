/*
 * Tests bodies in assembly documents. These cover assembled bodies placed from a part (mass and
 * inertia, analysis type per configuration, modes, part markers and face sets seen through the
 * body), switchable bodies that move their markers to the active body, the selection of a
 * reference's owner, and swapping a sub-system file. Place and NewInstance turn a part into an
 * assembly and wrap an instance of it in a body; NewSwitchable imports boxes and adds their bodies
 * to a switchable body. As the mass and centre tests show, a box spec reads as a name, three sizes
 * and three corner coordinates.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using IXRANEX.Managed.Operation;
using Xunit;

namespace VMAppCore.Tests
{
	public class BodyTests
	{
		/// <summary>An instance of the assembly with its references, set up as the program re-instantiates one.</summary>
		internal static Instance NewInstance(Assembly assembly)
		{
			Instance instance = new Instance();
			instance.Assembly = assembly;
			// References must be built after Assembly is set; ToArray enumerates Instantiate once,
			// so the instance holds a fixed set of references.
			instance.References = assembly.Instantiate().ToArray();
			return instance;
		}

		/// <summary>A part of the given boxes placed in a new assembly as an assembled body "P1".</summary>
		internal static AssembledBody Place(out PartDocument part, params string[] arBox)
		{
			part = TestHost.NewPart();
			part.ImportCAD(TestHost.Boxes(arBox));
			SubSystemDocument asm = TestHost.NewAssembly();
			AssembledBody body = new AssembledBody("P1", NewInstance(part.CreateAssembly()));
			// Initialize runs with the assembly's convert factor before the body is added to the
			// assembly.
			body.Initialize(asm.InitialConvertFactor);
			asm.Add(body);
			return body;
		}

		/// <summary>A switchable body over the bodies of the given boxes, in a new assembly.</summary>
		private static SwitchableBody NewSwitchable(out SubSystemDocument doc, string strName, params string[] arBox)
		{
			doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes(arBox));
			SwitchableBody sw = new SwitchableBody(strName);
			sw.Initialize(doc.InitialConvertFactor);
			doc.Add(sw);
			foreach (string strBox in arBox)
			{
				// The first word of each box spec is the body name. Bodies are added in spec
				// order, and the tests expect the first one to be the active body.
				sw.AddConnectableObject((SolidBody)doc.Find(strBox.Split(' ')[0]));
			}
			return sw;
		}

		[Fact]
		public void AssembledBodyGlobalInertiaFromItsPart()
		{
			AssembledBody body = Place(out PartDocument part, "b1 1 2 3 0 0 0");
			body.PropertyOfAssembledBody.RecalcMassProperty();
			// The expected mass is 7830 per unit volume times the box volume, 1*2*3 = 6.
			double dMass = 7830.0 * 6.0;
			Assert.Equal(dMass, body.PropertyOfAssembledBody.Mass.Value, 6);

			// turned 90 degrees about Z: the global Ixx is the local Iyy
			TMatrix mat = new TMatrix();
			// Row 0 is (0,-1) and row 1 is (1,0), so X maps onto Y and Y onto -X, which swaps the
			// x and y inertias.
			mat[0, 0] = 0; mat[0, 1] = -1; mat[1, 0] = 1; mat[1, 1] = 0;
			body.Transform(mat);
			double dMassOut = 0;
			double[] arLocal = new double[6], arGlobal = new double[6];
			IMassProp mp = body;
			mp.GetMassProp(ref dMassOut, new Vector(), new OMatrix(), arLocal, false);
			// The last argument selects local (false) or global (true) inertia; entries 0 and 1
			// are Ixx and Iyy.
			mp.GetMassProp(ref dMassOut, new Vector(), new OMatrix(), arGlobal, true);
			// Box inertia about the centre for sizes 1, 2, 3: Ixx = m(2²+3²)/12 and Iyy =
			// m(1²+3²)/12.
			Assert.Equal(dMass * (4 + 9) / 12.0, arLocal[0], 6);
			Assert.Equal(dMass * (1 + 9) / 12.0, arLocal[1], 6);
			Assert.Equal(arLocal[1], arGlobal[0], 6);
			Assert.Equal(arLocal[0], arGlobal[1], 6);
		}

		[Fact]
		public void MovedSolidBodyMovesItsCentreMarkerOnce()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("Pin 0.1 0.1 0.6 7 7 -3"));
			SolidBody body = (SolidBody)doc.Find("Pin");
			TMatrix mat = new TMatrix();
			// A shift of 2 along X. The box corner at x = 7 with width 0.1 puts the centre at
			// 7.05, so moving it once gives 9.05; moving the marker a second time would give
			// 11.05.
			mat[0, 3] = 2;
			((ITransformable)body).Transform(mat);
			Assert.Equal(9.05, body.Property.CenterMarker.Transformation.TransformationMatrix[0, 3], 9);
		}

		[Fact]
		public void AnalysisTypeIsKeptPerConfiguration()
		{
			AssembledBody body = Place(out PartDocument part, "b1 1 1 1 0 0 0");
			DocumentAnalysis doc = (DocumentAnalysis)body.Document;
			Assert.Equal(BodyAnalysisType.Rigid, body.AnalysisType);
			body.AnalysisType = BodyAnalysisType.Modal;
			IXRANEX.Managed.Simulation.Configuration first = doc.ActiveSimulationConfiguration;
			IXRANEX.Managed.Simulation.Configuration second = new IXRANEX.Managed.Simulation.Configuration();
			second.InitializeConfig("Second");
			doc.AddConfiguration(second);
			doc.ActiveSimulationConfiguration = second;
			// A new configuration starts at Rigid, and switching back to the first one shows Modal
			// again, so the type is stored per configuration.
			Assert.Equal(BodyAnalysisType.Rigid, body.AnalysisType);
			doc.ActiveSimulationConfiguration = first;
			Assert.Equal(BodyAnalysisType.Modal, body.AnalysisType);
		}

		/// <summary>A 3D document that is no analysis document.</summary>
		private class Plain3D : Document3D
		{
			/// <summary>
			/// DocumentCore.Create gives a fresh handle; the overrides only supply a single Body
			/// category and build nothing.
			/// </summary>
			public Plain3D() : base(DocumentCore.Create()) { }
			protected override Assembly CreateAssemblyImpl() { return null; }
			protected override void ImportCADBody(IXRANEX.Managed.CAD.BuilderImport[] arBuilder) { }
			protected override List<string> InitialCategories { get { return new List<string> { "Body" }; } }
			public override string FindCategory(string strType) { return "Body"; }
		}

		[Fact]
		public void AssembledBodyInAPlain3DDocumentIsRigidAndIsDestroyed()
		{
			PartDocument part = TestHost.NewPart();
			part.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0"));
			Plain3D doc = new Plain3D();
			AssembledBody body = new AssembledBody("P1", NewInstance(part.CreateAssembly()));
			doc.Add(body);
			// The body was not initialized, and the document is not an analysis document; the test
			// still expects Rigid.
			Assert.Equal(BodyAnalysisType.Rigid, body.AnalysisType);

			// A destroy request with null sender and arguments should take the body out of its
			// document.
			body.LinkRequestDestroy(null, null);
			Assert.Null(body.Document);
		}

		[Fact]
		public void PartModesAndDfmfPathReachTheAssembledBody()
		{
			AssembledBody body = Place(out PartDocument part, "b1 1 1 1 0 0 0");
			part.SetModes(new[] { new ModeForMFModal(12.5), new ModeForMFModal(40.0) });
			part.SetDFMFFilePath("part.dfmf");
			Assert.Equal(new[] { 12.5, 40.0 }, body.ModeArray.Select(m => m.Eigenvalue));
			Assert.Equal("part.dfmf", body.DFMFPath);

			// each is one undo step
			part.HistoryManager.Undo();
			// Undo goes last in, first out: the DFMF path, set last, is undone before the modes.
			Assert.Null(body.DFMFPath);
			part.HistoryManager.Undo();
			Assert.Null(body.ModeArray);
		}

		[Fact]
		public void SwitchingMovesTheMarkersToTheActiveBody()
		{
			// B sits 3 along X beside A; A, added first, starts as the active body.
			SwitchableBody sw = NewSwitchable(out SubSystemDocument doc, "SW", "A 1 1 1 0 0 0", "B 1 1 1 3 0 0");
			SolidBody a = (SolidBody)doc.Find("A"), b = (SolidBody)doc.Find("B");
			Marker marker = new Marker("M");
			sw.Markers.Add(marker);

			Assert.Same(a, sw.ActiveConnectableObject);
			Assert.Same(a, marker.ParentConnectable);
			// Setting the active body reparents the switchable body's markers. The active name is
			// the body's path, here /B.
			sw.ActiveConnectableObject = b;
			Assert.Same(b, marker.ParentConnectable);
			Assert.Equal("/B", sw.ActiveConnectableObjectName);

			// the template keeps the active body
			StringWriter text = new StringWriter();
			// The template is written while B is active and read after switching back to A, so
			// reading it must restore B.
			using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
			{
				((ITemplateObject)sw).WriteTemplate(writer);
			}
			sw.ActiveConnectableObject = a;
			using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
			{
				((ITemplateObject)sw).ReadTemplate(reader);
			}
			Assert.Same(b, sw.ActiveConnectableObject);

			// one without bodies reads a template that lists no body
			SwitchableBody empty = new SwitchableBody("E");
			empty.Initialize(doc.InitialConvertFactor);
			doc.Add(empty);
			// A template with no active attribute and no Body entries leaves a switchable body
			// that holds no bodies without an active body.
			using (XmlReader reader = XmlReader.Create(new StringReader("<SwitchableBody></SwitchableBody>")))
			{
				((ITemplateObject)empty).ReadTemplate(reader);
			}
			Assert.Null(empty.ActiveConnectableObject);
		}

		[Fact]
		public void SwitchableBodyOutlivesAnInactiveBodyAndIsFoundByPath()
		{
			SwitchableBody sw = NewSwitchable(out SubSystemDocument doc, "Wheel", "A 1 1 1 0 0 0", "B 1 1 1 3 0 0", "C 1 1 1 6 0 0");
			SolidBody a = (SolidBody)doc.Find("A"), b = (SolidBody)doc.Find("B");
			Marker marker = new Marker("M1");
			sw.Markers.Add(marker);
			// Markers of a switchable body are found by a path under its name.
			Assert.Same(marker, doc.Find("Wheel/M1"));

			// Deleting an inactive member takes only it out of Connectors; the switchable body,
			// its active body and the marker's parent all stay.
			Assert.True(doc.Delete(doc.Find("C")));
			Assert.Same(sw, doc.Find("Wheel"));
			Assert.Equal(new IConnectable[] { a, b }, sw.Connectors);
			Assert.Same(a, sw.ActiveConnectableObject);
			Assert.Same(a, marker.ParentConnectable);
		}

		[Fact]
		public void SwitchableBodyTemplateWithOtherBodiesPostsAMessage()
		{
			SwitchableBody sw = NewSwitchable(out SubSystemDocument doc, "SW", "A 1 1 1 0 0 0");
			// B is in the document but is never added to the switchable body, so the template's
			// active body /B cannot be set.
			doc.ImportCAD(TestHost.Boxes("B 1 1 1 3 0 0"));
			// the template as written (indented) lists a body this one does not hold
			string strTemplate = "<SwitchableBody active=\"/B\">\n <Body>/A</Body>\n <Body>/B</Body>\n</SwitchableBody>";
			TextWriter console = System.Console.Out;
			StringWriter text = new StringWriter();
			// The message goes to the user through the console, so the console output is captured
			// here; finally restores it even if ReadTemplate throws.
			System.Console.SetOut(text);
			try
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(strTemplate)))
				{
					((ITemplateObject)sw).ReadTemplate(reader);
				}
			}
			finally
			{
				System.Console.SetOut(console);
			}
			// the active body stays, the user is told
			Assert.Equal("/A", sw.ActiveConnectableObjectName);
			Assert.Contains("The active body of the switchable body SW could not be set.", text.ToString());
		}

		[Fact]
		public void SelectionPicksTheOwnerOfAReference()
		{
			AssembledBody body = Place(out PartDocument part, "b1 1 1 1 0 0 0");
			SubSystemDocument asm = (SubSystemDocument)body.Document;
			asm.ImportCAD(TestHost.Boxes("S 1 1 1 0 0 0"));
			SolidBody solid = (SolidBody)asm.Find("S");
			List<Reference> lstRef = new List<Reference>();
			List<ObjectBase> lstOther = new List<ObjectBase>();
			asm.GetReference(solid, ref lstRef, ref lstOther);
			asm.GetReference(solid.Property.Geometry, ref lstRef, ref lstOther);
			// A plain solid body and its geometry are not referenced from anywhere, so
			// GetReference adds nothing to either list.
			Assert.Empty(lstRef);
			Assert.Empty(lstOther);

			// making a mesh or design point on a placed CAD body selects the assembled body, in a sub-system the sub-system
			Reference refCad = body.Instance.References.OfType<IXRANEX.Managed.CAD.ReferenceBody>().Single();
			// The single CAD body reference inside the placed part's instance resolves to the
			// assembled body for both operations.
			Assert.Same(body, asm.FindObjectForSelection(refCad, OperationTypeForSelection.MakeMesh));
			Assert.Same(body, asm.FindObjectForSelection(refCad, OperationTypeForSelection.MakeDesignPoint));
			SubSystemDocument subDoc = TestHost.NewAssembly();
			subDoc.ImportCAD(TestHost.Boxes("S1 1 1 1 0 0 0"));
			SubSystem sub = new SubSystem("Sub", NewInstance(subDoc.CreateAssembly()));
			asm.Add(sub);
			// An object found inside a sub-system selects the sub-system itself.
			Assert.Same(sub, asm.FindObjectForSelection(sub.FindLocal("S1"), OperationTypeForSelection.MakeMesh));

			// a reference held by a plain instance container stands for itself
			InstanceContainer container = new InstanceContainer("IC", NewInstance(subDoc.CreateAssembly()));
			// The container is never added to asm, and its single marker reference comes back
			// unchanged.
			ReferenceMarker refMarker = container.Instance.References.OfType<ReferenceMarker>().Single();
			Assert.Same(refMarker, asm.FindBodyFromCADBody(refMarker));
		}

		[Fact]
		public void SwappedSubSystemRebindsReferencesByName()
		{
			string strOld = TestHost.TempFile(".dfs"), strNew = TestHost.TempFile(".dfs");
			SubSystemDocument subOld = TestHost.NewAssembly();
			subOld.ImportCAD(TestHost.Boxes("S1 1 1 1 0 0 0"));
			subOld.Save(strOld);
			SubSystemDocument subNew = TestHost.NewAssembly();
			subNew.ImportCAD(TestHost.Boxes("S1 2 2 2 0 0 0"));
			// Both files hold a body named S1 of different sizes, so only the name ties the old
			// reference to the new one.
			subNew.Save(strNew);

			SubSystemDocument host = TestHost.NewAssembly();
			SubSystem sub = new SubSystem("Sub", NewInstance(subOld.CreateAssembly()));
			host.Add(sub);
			// a second placement of the same file
			SubSystem sub2 = new SubSystem("Sub2", NewInstance(subOld.CreateAssembly()));
			host.Add(sub2);
			Reference refOld = (Reference)sub.FindLocal("S1");
			Marker marker = new Marker("M");
			// The marker hangs on S1 as seen through sub, and it must follow the new reference
			// after the swap.
			marker.ParentConnectable = (IConnectable)refOld;
			host.Add(marker);

			// Old and new file paths pair up by position in the two lists; both placements of the
			// old file, sub and sub2, are expected to take the new path.
			host.ReAssembleForChangeAssembly(ChangeAssemblyType.SubSystem, new List<string> { strOld }, new List<string> { strNew });
			Reference refNew = (Reference)sub.FindLocal("S1");
			Assert.NotSame(refOld, refNew);
			Assert.Same(refNew, marker.ParentConnectable);
			Assert.Equal(strNew, sub.FilePath);
			Assert.Equal(strNew, sub2.FilePath);
			// the marker's navigator entry holds its reference's
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(((INavigatorItem)marker).GetModelNavigatorInformation());
			// Keys are written as "0x" followed by the 64-bit key in uppercase hex.
			Assert.Equal("0x" + refNew.Key.ToUInt64().ToString("X"), xml.SelectSingleNode("//EntityInfo[@feat_name='S1']/@key").Value);
		}

		/// <summary>Names of the entries of one group of the body's navigator information.</summary>
		private static string[] NavigatorNames(AssembledBody body, string strGroup)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(((INavigatorItem)body).GetModelNavigatorInformation());
			// Collects the name attribute of each EntityInfo under the GroupInfo whose type is
			// strGroup. strGroup is placed inside an XPath string in single quotes, so it must not
			// contain an apostrophe.
			return xml.SelectNodes("//GroupInfo[@type='" + strGroup + "']/EntityInfo/@name").Cast<XmlNode>().Select(n => n.Value).ToArray();
		}

		[Fact]
		public void PartMarkersAndFaceSetsShowThroughTheAssembledBody()
		{
			PartDocument part = TestHost.NewPart();
			part.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0"));
			IXRANEX.Managed.CAD.Body cad = part["Body"].OfType<IXRANEX.Managed.CAD.Body>().Single();
			PartSetFace set = new PartSetFace("FS1");
			set.ParentBody = cad;
			// The face set covers the first face of the part's only CAD body and is added to the
			// part before the part is placed.
			set.AddFace(cad.Faces[0]);
			part.Add(set);
			SubSystemDocument asm = TestHost.NewAssembly();
			AssembledBody body = new AssembledBody("P1", NewInstance(part.CreateAssembly()));
			body.Initialize(asm.InitialConvertFactor);
			asm.Add(body);
			// a marker added to the part after it was placed
			PartMarker marker = new PartMarker("PM1");
			marker.Initialize(part.InitialConvertFactor);
			part.Add(marker);

			// Part markers appear in the body under the prefix PredefinedMarker_, while face sets
			// keep their own names.
			Assert.Same(marker, ((Reference)body.FindLocal("PredefinedMarker_PM1")).Object);
			Assert.Same(set, ((ReferencePartSetFace)body.FindLocal("FS1")).Object);
			// a part marker answers only to its predefined name
			Assert.Null(body.FindLocal("PM1"));
			Assert.Equal(new[] { "PredefinedMarker_PM1" }, NavigatorNames(body, "Predefined Marker"));
			Assert.Equal(new[] { "FS1" }, NavigatorNames(body, "Contact Geometry"));

			// the references follow the part: renamed face set, deleted marker
			Assert.True(part.RenameEntity(set, "FS2"));
			Assert.Same(set, ((Reference)body.FindLocal("FS2")).Object);
			Assert.Equal(new[] { "FS2" }, NavigatorNames(body, "Contact Geometry"));
			// Deleting the marker in the part removes both its reference in the body and its
			// navigator entry.
			Assert.True(part.Delete(marker));
			Assert.Null(body.FindLocal("PredefinedMarker_PM1"));
			Assert.Empty(NavigatorNames(body, "Predefined Marker"));
		}
	}
}
