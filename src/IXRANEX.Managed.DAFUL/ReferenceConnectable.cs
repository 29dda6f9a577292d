using System;
using System.Collections.Generic;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a body (connectable) of a sub-document: connectors of this document attach to it;
	/// its centre is the prototype's centre placed by the instance.</summary>
	[Serializable]
	public class ReferenceConnectable : Reference, IConnectable, IMarkerParent, IEntityRelation, IHasBody, IBody
	{
		public ReferenceConnectable(ObjectBase connectable)
			: base(connectable)
		{
		}

		private IConnectable PrototypeConnectable
		{
			get { return this.Prototype as IConnectable; }
		}

		public TMatrix Center
		{
			get { return this.FullTransformation * this.PrototypeConnectable.Center; }
		}

		public string ConnectableName
		{
			get { return ((INamed)this).Name; }
		}

		public string ConnectableFullName
		{
			get { return ((INamed)this).FullName; }
		}

		public string ConnectablePostfixName
		{
			set { }
		}

		public Vector ConnectablePosition
		{
			set { }
		}

		public ObjectBase ConnectableBody
		{
			get { return this; }
		}

		public IBody Body
		{
			get { return this; }
		}

		public MarkerParentType ParentType
		{
			get { return this.PrototypeConnectable.ParentType; }
		}

		public MarkerReferenceFrameType ReferenceFrameType
		{
			get { return this.PrototypeConnectable.ReferenceFrameType; }
		}

		/// <summary>Entities of this document that depend on the reference (connectors found through its markers).</summary>
		IEnumerable<ObjectBase> IEntityRelation.GetChildList()
		{
			GetRelationInfoEventArgs arg = new GetRelationInfoEventArgs();
			this.raise_OnUpdate(this, arg);
			List<ObjectBase> lst = new List<ObjectBase>(arg.SubEntityList);
			foreach (ObjectBase ob in arg.RelationList)
			{
				if (!lst.Contains(ob))
				{
					lst.Add(ob);
				}
			}
			return lst;
		}
	}
}
