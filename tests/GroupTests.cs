/*
 * Checks group actions that switch the enabled, visible and symmetric state of members, the state
 * a group reports back through StateAction, and how deleting a member updates the group. NewGroup
 * builds an assembly with three unit boxes and an empty group G1 added to it. Each test then adds
 * members and acts through ExcuteAction.
 */
using System.Collections.Generic;
using System.Linq;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using Xunit;

namespace VMAppCore.Tests
{
	public class GroupTests
	{
		private static Group NewGroup(out SubSystemDocument doc, out SolidBody[] b)
		{
			// The local d is needed because an out parameter cannot be captured by the lambda
			// below.
			SubSystemDocument d = doc = TestHost.NewAssembly();
			doc.ImportCAD(TestHost.Boxes("b1 1 1 1 0 0 0", "b2 1 1 1 2 0 0", "b3 1 1 1 4 0 0"));
			b = new[] { "b1", "b2", "b3" }.Select(s => (SolidBody)d.FindLocal(s)).ToArray();
			Group group = new Group("G1");
			doc.Add(group);
			return group;
		}

		[Fact]
		public void GroupActionsSwitchMembersAndReportState()
		{
			Group group = NewGroup(out SubSystemDocument doc, out SolidBody[] b);
			Ground ground = doc["Body"].OfType<Ground>().Single();
			group.AddObject(b[0]);
			group.AddObject(b[1]);
			group.AddObject(ground);

			// Disabling switches off b1 and b2 but leaves the ground member enabled; b3, not a
			// member, is untouched.
			group.ExcuteAction("Enable", false);
			Assert.False(doc.IsEnabled(b[0]) || doc.IsEnabled(b[1]));
			Assert.True(ground.Enabled && b[2].Enabled);
			// StateAction reports false while the members are off.
			Assert.False(group.StateAction("Enable"));
			group.ExcuteAction("Enable", true);
			Assert.True(group.StateAction("Enable"));

			group.ExcuteAction("Visible", false);
			// Hiding moves members to the hidden layer, and the group reports that layer as its
			// own.
			Assert.Same(doc.LayerManager.HiddenLayer, b[0].Layer);
			Assert.Same(doc.LayerManager.HiddenLayer, ((IVisible)group).Layer);
			Assert.False(group.StateAction("Visible"));
			group.ExcuteAction("Visible", true);
			Assert.True(group.StateAction("Visible"));

			Assert.True(group.RemoveObject(b[1]));
			// Removing the same object a second time returns false.
			Assert.False(group.RemoveObject(b[1]));
			Assert.Equal(new ObjectBase[] { b[0], ground }, group.Objects);
			Assert.False(group.StateAction("Symmetric"));
			// With no paired member the symmetric state is false, while an unknown action name
			// gives true.
			Assert.True(group.StateAction("NoSuchAction"));
		}

		[Fact]
		public void SymmetricActionSwitchesThePairOfAMember()
		{
			Group group = NewGroup(out SubSystemDocument doc, out SolidBody[] b);
			doc.RenameEntity(b[0], "X_L");
			doc.RenameEntity(b[1], "X_R");
			// the host pairs X_L/X_R at document level
			SymmetricManager pair = new SymmetricManager(b[0], b[1]);
			doc.Add(pair);
			group.AddObject(b[0]);

			// b1 has a pair, so the symmetric state is true; switching it off marks the pair as
			// non-symmetric, and switching it on clears that.
			Assert.True(group.StateAction("Symmetric"));
			group.ExcuteAction("Symmetric", false);
			Assert.True(pair.NonSymmetric);
			Assert.False(group.StateAction("Symmetric"));
			group.ExcuteAction("Symmetric", true);
			Assert.False(pair.NonSymmetric);
		}

		[Fact]
		public void DeletedMemberLeavesGroupAndNavigatorIsUpdated()
		{
			Group group = NewGroup(out SubSystemDocument doc, out SolidBody[] b);
			group.AddObject(b[0]);
			group.AddObject(b[1]);
			List<string> lstUpdate = new List<string>();
			// Only updates raised for the group are kept.
			doc.OnChildUpdated += (s, e) => { if (s == group) lstUpdate.Add(e.NavigatorXml); };

			doc.Delete(b[0]);
			Assert.Equal(new ObjectBase[] { b[1] }, group.Objects);
			// Exactly one update is raised, and its navigator XML no longer names /b1.
			Assert.DoesNotContain("/b1", Assert.Single(lstUpdate));
		}
	}
}
