using System;

namespace IXRANEX.Managed
{
	/// <summary>Point of a frame definition taken from another entity (a frame or a connectable's centre).
	/// When that entity moves, the owning frame gets a DestroyEventArgs(WithOwner) (the frame is rebuilt by its owner).</summary>
	[Serializable]
	public class PointLink : LinkContainer
	{
		private Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> m_lnkTarget;

		public PointLink()
		{
			m_lnkTarget = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this);
		}

		public PointLink(ObjectBase target)
		{
			m_lnkTarget = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this, target);
		}

		public ObjectBase Target
		{
			get { return m_lnkTarget.Object; }
			set { m_lnkTarget.Object = value; SetModified(); }
		}

		/// <summary>Current global position of the target.</summary>
		public VectorBase Value
		{
			get { return new Vector(GetMatrix(Target).Position); }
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
