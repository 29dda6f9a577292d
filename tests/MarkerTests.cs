/*
 * Checks marker naming and deletion: marker pairs named with _L and _R, markers on a symmetric
 * pair of bodies, centre markers, part markers and initial-velocity references. NewBody builds an
 * assembly with one unit box. AddMarker initializes a marker, parents it to a body and adds it to
 * that body's marker list. Deleting either side of a pair is expected to remove the other side and
 * the pair, while the centre marker refuses deletion. One test closes a message box from a timer
 * so that the call showing it can return.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class MarkerTests
	{
		private static SolidBody NewBody(out SubSystemDocument doc)
		{
			doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("B 1 1 1 0 0 0"));
			return doc["Body"].OfType<SolidBody>().Single();
		}

		private static Marker AddMarker(SolidBody body, string strName)
		{
			Marker marker = new Marker(strName);
			// The marker takes the convert factor of the body's document, so the body must already
			// belong to a document.
			marker.Initialize(body.Document.InitialConvertFactor);
			marker.ParentConnectable = body;
			body.Property.Markers.Add(marker);
			return marker;
		}

		[Fact]
		public void MarkersRenamedAndDeletedWithSymmetricPartner()
		{
			SolidBody body = NewBody(out SubSystemDocument doc);
			var removed = new List<object>();
			doc.OnChildRemoved += (s, e) => removed.Add(s);
			Marker left = AddMarker(body, "M_L");
			Marker right = AddMarker(body, "M_R");
			Marker free = AddMarker(body, "A");
			// With the pair in place, destroying left below also removes right.
			body.Property.SymmetricManagers.Add(new SymmetricManager(left, right));

			free.Name = "C";
			Assert.Same(free, body.Find("C"));
			// Renaming a paired marker to a name already taken throws, whether the name is set
			// directly or through the document, and the old name is kept.
			Assert.Throws<System.Exception>(() => right.Name = "C");
			Assert.Throws<System.Exception>(() => doc.RenameEntity(right, "C"));
			Assert.Equal("M_R", right.Name);
			Assert.Same(free, doc.Find("B/C"));

			left.DestroyObject();
			Assert.Equal(new[] { "C" }, body.Property.Markers.Select(m => m.Name));
			Assert.Contains(right, removed);
			// The pair can no longer be found under M.
			Assert.Null(body.Property.SymmetricManagers.Find("M"));
			// The centre marker is not in the markers list, so it survives and stays parented to
			// the body.
			Assert.NotNull(body.Property.CenterMarker);
			Assert.Same(body, body.Property.CenterMarker.ParentConnectable);
		}

		[Fact]
		public void DeletingTheRightSideOfAMarkerPairRemovesTheLeftAndThePair()
		{
			SolidBody body = NewBody(out SubSystemDocument doc);
			Marker left = AddMarker(body, "Q_L");
			Marker right = AddMarker(body, "Q_R");
			body.Property.SymmetricManagers.Add(new SymmetricManager(left, right));
			// Deleting the right marker removes both sides, leaving no markers.
			Assert.True(doc.Delete(right));
			Assert.Empty(body.Property.Markers);
			Assert.Null(body.Property.SymmetricManagers.Find("Q"));

			// the same on a switchable body
			SwitchableBody sw = new SwitchableBody("SW");
			sw.Initialize(doc.InitialConvertFactor);
			doc.Add(sw);
			// These markers are added straight to the switchable body's list, without the
			// initialization and parenting that AddMarker does.
			sw.AddConnectableObject(body);
			Marker hl = new Marker("H_L"), hr = new Marker("H_R");
			sw.Markers.Add(hl);
			sw.Markers.Add(hr);
			sw.SymmetricManagers.Add(new SymmetricManager(hl, hr));
			Assert.True(doc.Delete(hr));
			Assert.Empty(sw.Markers);
			Assert.Null(sw.SymmetricManagers.Find("H"));
		}

		[Fact]
		public void MarkerOnOneBodyOfASymmetricPairGoesOnTheOtherToo()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("Arm_L 1 1 1 0 0 0", "Arm_R 1 1 1 3 0 0"));
			SolidBody left = (SolidBody)doc.Find("Arm_L"), right = (SolidBody)doc.Find("Arm_R");
			// Pairing Arm_L with Arm_R makes marker deletion mirror across the two bodies, from
			// either side.
			doc.Add(new SymmetricManager(left, right));
			foreach (SolidBody body in new[] { left, right })
			{
				AddMarker(body, "Pin");
				AddMarker(body, "Tip");
			}
			Assert.True(doc.Delete(left.Find("Pin")));
			Assert.Equal(new[] { "Tip" }, right.Property.Markers.Select(m => m.Name));
			Assert.True(doc.Delete(right.Find("Tip")));
			Assert.Empty(left.Property.Markers);
		}

		[Fact]
		public void CentreMarkerStaysWhenDeleted()
		{
			SolidBody body = NewBody(out SubSystemDocument doc);
			Marker marker = AddMarker(body, "A");
			CenterMarker centre = body.Property.CenterMarker;
			// Deleting the centre marker returns false and leaves it in place.
			Assert.False(doc.Delete(centre));
			Assert.True(doc.Delete(marker));
			Assert.Same(centre, body.Property.CenterMarker);
			Assert.Empty(body.Property.Markers);
		}

		[Fact]
		public void PartMarkerNameTakenInAnAssembledBodyIsRefused()
		{
			AssembledBody placed = BodyTests.Place(out PartDocument part, "b1 1 1 1 0 0 0");
			Marker marker = new Marker("M1");
			marker.ParentConnectable = placed;
			placed.PropertyOfAssembledBody.Markers.Add(marker);
			PartMarker partMarker = new PartMarker("PM");
			part.Add(partMarker);

			Assert.False(partMarker.IsExistNameInAssemblyBody("M2"));
			// refused with a message box that names the marker, closed here as the user would
			var shown = new HashSet<Form>();
			// The timer closes every open form every 100 ms so the blocking message box returns,
			// and the set records each form it saw.
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (sender, e) =>
				{
					foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					{
						shown.Add(form);
						form.Close();
					}
				};
				timer.Start();
				Assert.True(partMarker.IsExistNameInAssemblyBody("M1"));
			}
			// Exactly one form was shown.
			Form box = Assert.Single(shown);
			// Mono's message box keeps its text in this field
			string strText = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
			Assert.Contains("M1", strText);
		}

		[Fact]
		public void PartMarkerGoesWithItsParentSolid()
		{
			SolidBody body = NewBody(out SubSystemDocument doc);
			PartMarker partMarker = new PartMarker("PM");
			partMarker.ParentSolid = body;
			doc.Add(partMarker);
			doc.Delete(body);
			Assert.Null(doc.Find("PM"));
		}

		[Fact]
		public void InitialVelocityDropsADeletedReferenceMarker()
		{
			SolidBody body = NewBody(out SubSystemDocument doc);
			Marker reference = AddMarker(body, "R");
			AddMarker(body, "A");
			// The marker is made the translational reference of the initial velocity; deleting it
			// sets that reference back to null.
			body.Property.InitVel.IsUseTraRM = true;
			body.Property.InitVel.TranslationalReferenceMarker = reference;
			Assert.True(doc.Delete(reference));
			Assert.Null(body.Property.InitVel.TranslationalReferenceMarker);
			// the body keeps its property and other markers
			Assert.Equal(new[] { "A" }, body.Property.Markers.Select(m => m.Name));
		}
	}
}
