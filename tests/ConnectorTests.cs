/*
 * Checks how a connector fits into an assembly document, and how a multi-object expands one
 * template connector over a chain of bodies. Each test builds a fresh assembly with three unit
 * boxes at x = 0, 2 and 4 through Bodies. It then wires the joint's base and action markers to
 * bodies before the joint or chain is added to the document. The chain test enumerates twice to
 * show that expansion can repeat. The last test covers the argument checks of connections and
 * chained containers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using IXRANEX.Managed.Render;
using Xunit;

namespace VMAppCore.Tests
{
	/// <summary>A connector and a multi-object as a plug-in derives them.</summary>
	public class TestJoint : Connector<Property>
	{
		public TestJoint(string strName)
			: base(strName)
		{
		}
	}

	public class TestChain : MultiObject
	{
		public TestChain(string strName)
			: base(strName)
		{
		}
	}

	public class ConnectorTests
	{
		/// <summary>
		/// Imports boxes b1, b2 and b3 with their lowest corners at x = 0, 2 and 4, and returns
		/// them in that order so tests can index them as b[0] to b[2].
		/// </summary>
		private static SolidBody[] Bodies(SubSystemDocument doc)
		{
			doc.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0", "b2 1 1 1 2 0 0", "b3 1 1 1 4 0 0"));
			return new[] { "b1", "b2", "b3" }.Select(s => (SolidBody)doc.FindLocal(s)).ToArray();
		}

		[Fact]
		public void ConnectorDrawsIconRelatesItsBodiesAndStaysInPlace()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody[] b = Bodies(doc);
			TestJoint joint = new TestJoint("J1");
			joint.Initialize(doc.InitialConvertFactor);
			joint.BaseMarker.ParentConnectable = b[0];
			joint.ActionMarker.ParentConnectable = b[1];
			doc.Add(joint);
			// Only the action marker moves, to x = 1, so the two icon transforms differ: the base
			// stays at 0 and the action is at 1.
			joint.ActionMarker.Transform(new TMatrix(new OMatrix(), new Vector(1, 0, 0)));

			Canvas canvas = doc.CreateCanvas();
			joint.Draw(canvas);
			IconInfo icon = canvas.Icons.Single();
			Assert.Equal(typeof(TestJoint).ToString(), icon.Type);
			// The icon key is the object key written as 0x followed by upper-case hex digits.
			Assert.Equal("0x" + joint.Key.ToUInt64().ToString("X"), icon.Key);
			Assert.Equal(new[] { 0.0, 1.0 }, icon.Transforms.Select(m => m.Position.X));

			// The joint's first two children are its base body and then its action body. The
			// relation runs both ways: b1 lists the joint and the unrelated b3 does not.
			Assert.Equal(new ObjectBase[] { b[0], b[1] }, ((IEntityRelation)joint).GetChildList().Take(2));
			Assert.Contains(joint, ((IEntityRelation)b[0]).GetChildList());
			Assert.DoesNotContain(joint, ((IEntityRelation)b[2]).GetChildList());

			XmlDocument nav = new XmlDocument();
			// The XPath keeps entries whose not_delete attribute is 0x0; exactly the two markers
			// match, base first.
			nav.LoadXml(joint.GetModelNavigatorInformation());
			Assert.Equal(new[] { "J1/BaseMarker", "J1/ActionMarker" }, nav.DocumentElement
				.SelectNodes("EntityInfo[@not_delete='0x0']").Cast<XmlElement>().Select(e => e.GetAttribute("name")));

			// a connector is not moved itself, hidden it draws nothing, its layer is its markers' layer
			((ITransformable)joint).CanBeTransformed(new QueryTransform());
			((ITransformable)joint).Transform(new TMatrix(new OMatrix(), new Vector(5, 0, 0)));
			// After a shift of 5 in x the base marker is still at 0, so a transform applied to the
			// connector leaves it in place.
			Assert.Equal(0.0, joint.BaseMarker.Position.X, 9);
			joint.Hide = true;
			canvas.Clear();
			joint.Draw(canvas);
			Assert.Empty(canvas.Icons);
			joint.Layer = doc.LayerManager.HiddenLayer;
			Assert.Same(doc.LayerManager.HiddenLayer, joint.ActionMarker.Layer);
		}

		[Theory]
		[InlineData(false, false, "b1-b2 b2-b3")]
		[InlineData(true, false, "b1-b2 b2-b3 b3-b1")]
		[InlineData(false, true, "b2-b1 b3-b2")]
		public void MultiObjectExpandsConnectorOverChain(bool bClosed, bool bSwap, string strPairs)
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody[] b = Bodies(doc);
			TestChain chain = new TestChain("Chain");
			// The container chains b1 to b3. Closing it adds the wrap-around pair b3-b1, and
			// SwapActionBase reverses each pair, as the InlineData rows show.
			chain.MultiObjectContainer = new MultiObjectContainerChained(b, bClosed);
			chain.MultiObjectContainer.SwapActionBase = bSwap;
			TestJoint joint = new TestJoint("J");
			chain.AddConnection(new MultiObjectConnectorConnection(joint));
			doc.Add(chain);

			// twice: the markers are made again after the first run reset them
			for (int nPass = 0; nPass < 2; nPass++)
			{
				List<string> lstPair = new List<string>();
				// Enumerating the chain yields one generated joint per pair of neighbouring
				// bodies.
				foreach (TestJoint j in chain.Enumerable)
				{
					string strBase = ((INamed)j.BaseMarker.ParentConnectable).Name;
					string strAction = ((INamed)j.ActionMarker.ParentConnectable).Name;
					lstPair.Add(strBase + "-" + strAction);
					// A generated name is the template name, a two-digit index from 1, then the
					// type name and the base and action body names; the first pair of the open
					// chain gives J_01/TestJoint_b1_b2.
					Assert.Equal(string.Format("J_{0:d2}/TestJoint_{1}_{2}", lstPair.Count, strBase, strAction), j.Name);
					// Each base marker sits at the centre of its base body; with b2 as base that
					// is x = 2.5, since b2 spans x 2 to 3.
					Assert.Equal(((IConnectable)j.BaseMarker.ParentConnectable).Center.Position.X, j.BaseMarker.Position.X, 9);
				}
				Assert.Equal(strPairs, string.Join(" ", lstPair));
				// The template is left as it was: its name stays J and it has no markers.
				Assert.Equal("J", joint.Name);
				Assert.Null(joint.BaseMarker);
			}
			// The template gives no navigator information.
			Assert.Null(joint.GetModelNavigatorInformation());

			// Deleting the middle body of the chain takes the whole chain out of the Joint
			// category.
			doc.Delete(b[1]);
			Assert.DoesNotContain(chain, doc["Joint"]);
		}

		[Fact]
		public void ConnectionRejectsWrongTargetsAndChainWithoutConnectionEnds()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			SolidBody[] b = Bodies(doc);
			MultiObjectConnectorConnection conn = new MultiObjectConnectorConnection(new TestJoint("J"));
			// A null target throws ArgumentNullException, gravity as a target throws
			// ArgumentException, and a template that is a Group rather than a connector throws
			// InvalidOperationException.
			Assert.Throws<ArgumentNullException>(() => conn.GetConnection(b[0], null));
			Assert.Throws<ArgumentException>(() => conn.GetConnection(b[0], doc.Gravity));
			Assert.Throws<InvalidOperationException>(() => new MultiObjectConnectorConnection(new Group("G")).GetConnection(b[0], b[1]));
			// A chain entry that is not a body, here a string, is refused when the container is
			// built.
			Assert.Throws<ArgumentException>(() => new MultiObjectContainerChained(new object[] { b[0], "b2" }));

			TestChain chain = new TestChain("Chain");
			chain.MultiObjectContainer = new MultiObjectContainerChained(b, false);
			// With no connection added, the open chain of three still yields two entries, both
			// null; Take(10) shows that enumeration stops after two.
			Assert.Equal(new ObjectBase[] { null, null }, chain.Enumerable.Take(10));
		}
	}
}
