using System.Linq;
using System.Xml;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class NavigatorTests
	{
		/// <summary>The entry of ob in its navigator XML (a marker puts its entry inside the given element).</summary>
		private static XmlElement Entry(ObjectBase ob, string strName)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(((INavigatorItem)ob).GetModelNavigatorInformation());
			// Keys are matched as "0x" plus uppercase hex, the same form the XML uses.
			string strKey = "0x" + ob.Key.ToUInt64().ToString("X");
			XmlElement ele = (XmlElement)xml.SelectSingleNode("//EntityInfo[@key='" + strKey + "']");
			Assert.Equal(strName, ele.GetAttribute("name"));
			Assert.Equal(ob.GetType().ToString(), ele.GetAttribute("type"));
			return ele;
		}

		private static string[] Names(XmlElement ele, string strPath)
		{
			return ele.SelectNodes(strPath).Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToArray();
		}

		[Fact]
		public void EachEntityKindGivesItsNavigatorEntry()
		{
			SubSystemDocument doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0", "b2 1 1 1 2 0 0"));
			SolidBody b1 = (SolidBody)doc.FindLocal("b1");
			Ground ground = doc["Body"].OfType<Ground>().Single();
			Marker marker = new Marker("M1");
			marker.Initialize(doc.InitialConvertFactor);
			marker.ParentConnectable = b1;
			b1.Property.Markers.Add(marker);
			SetFace set = new SetFace("FS1");
			set.ParentBody = b1;
			set.AddFace(b1.Property.Geometry.Faces[0]);
			doc.Add(set);
			Group group = new Group("G1");
			doc.Add(group);
			group.AddObject(doc.FindLocal("b2"));
			group.AddObject(marker);

			XmlElement ele = Entry(ground, "Ground");
			// The ground's centre marker carries not_delete='0x0', and the ground itself gets the
			// attribute that keeps it from deletion in the navigator.
			Assert.Equal(new[] { "Ground/CM" }, Names(ele, "GroupInfo[@name='Marker']/EntityInfo[@not_delete='0x0']"));
			Assert.True(ground.Attributes.ContainsKey("AttributeNotDeleteFromNavigator"));

			ele = Entry(b1, "b1");
			// The centre marker comes first, then the user markers, each by its path name.
			Assert.Equal(new[] { "b1/CM", "b1/M1" }, Names(ele, "GroupInfo[@name='Marker']/EntityInfo"));
			Assert.Equal("0x" + b1.Property.Geometry.Key.ToUInt64().ToString("X"),
				((XmlElement)ele.SelectSingleNode("GroupInfo[@type='Geometry']/EntityInfo")).GetAttribute("key"));

			// A marker's entry nests the entry of its parent body.
			Assert.Equal(new[] { "b1" }, Names(Entry(marker, "b1/M1"), "EntityInfo"));
			Assert.Equal("0x0", Entry(b1.Property.CenterMarker, "b1/CM").GetAttribute("not_delete"));
			// Group members are listed in the order they were added, with the marker given by its
			// path.
			Assert.Equal(new[] { "b2", "b1/M1" }, Names(Entry(group, "G1"), "EntityInfo"));
			Assert.Equal(new[] { "b1" }, Names(Entry(set, "FS1"), "EntityInfo"));
			// Gravity is also marked as not deletable.
			Assert.Equal("0x0", Entry(doc.Gravity, "Gravity").GetAttribute("not_delete"));
		}
	}
}
