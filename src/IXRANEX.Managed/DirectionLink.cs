using System;

namespace IXRANEX.Managed
{
	/// <summary>Direction of a frame definition taken from another entity (the Z axis of a frame or of a connectable's centre).
	/// When that entity moves or turns, the owning frame gets a DestroyEventArgs(WithOwner).</summary>
	[Serializable]
	public class DirectionLink : LinkContainer
	{
		private Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> m_lnkTarget;

		public DirectionLink()
		{
			m_lnkTarget = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this);
		}

		public DirectionLink(ObjectBase target)
		{
			m_lnkTarget = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this, target);
		}

		public ObjectBase Target
		{
			get { return m_lnkTarget.Object; }
			set { m_lnkTarget.Object = value; SetModified(); }
		}

		/// <summary>Current global Z direction of the target (unit vector).</summary>
		public VectorBase Value
		{
			get
			{
				Vector dir = new Vector(GetMatrix(Target).Orientation.ZVector);
				dir.MakeUnitVector();
				return dir;
			}
		}

		private static TMatrix GetMatrix(ObjectBase target)
		{
			if (target is DesignFrame)
			{
				return ((DesignFrame)target).TransformationMatrix;
			}
			if (target is IXRANEX.Managed.DAFUL.IConnectable)
			{
				return ((IXRANEX.Managed.DAFUL.IConnectable)target).Center;
			}
			return new TMatrix();
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			if (arg != null && objNotifier == Target && arg.Reason == NotifyReason.Transform && Owner != null)
			{
				Owner.LinkRequestDestroy(this, new DestroyEventArgs(DestroyType.WithOwner));
				return;
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}
	}
}
