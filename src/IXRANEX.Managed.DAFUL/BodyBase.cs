/*
 * Serves as the shared base for body entities that own a center marker, a list of markers and CAD
 * geometry, and presents the body as its own connectable and marker parent. FixUp,
 * GetArgumentList, MakeReferenceImpl, SetLayerImpl and GetTargetListForUpdate each visit the
 * center marker and then the markers. GetChildList and GetTargetListForUpdate both begin from the
 * destroy-target invocation list of the event core. GetChildList raises a GetRelationInfoEventArgs
 * update so listeners and the solid or ground property's GeomUpdate can fill in sub-entities and
 * relations. Geometry returns an empty list unless a subclass overrides it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXRANEX.Managed;
using IXRANEX.Managed.Loader;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Utility;

namespace IXRANEX.Managed.DAFUL
{
	[Serializable]
	public abstract class BodyBase<TProperty> : IXRANEX.Managed.Entity<TProperty>, IXRANEX.Managed.IBody, IConnectable, IMarkerParent, IXRANEX.Managed.IEntityRelation, IMarkerCreatable, IFacesetCreatable, ICurvesetCreatable, IConnectableNotReference, IXRANEX.Managed.IReferencable, IConnectableHasGeometry, IXRANEX.Managed.IHasBody
		where TProperty : BodyPropertyBase, new()
	{
		protected BodyBase()
			: base()
		{
		}
		public BodyBase(string strName) : base(strName) 
		{
		}

		public override void Initialize(IXRANEX.Managed.Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
		}

		#region IMarkerParent 멤버

		public MarkerParentType ParentType
		{
			get
			{
				// Delegates to the virtual ParentTypeImpl so subclasses can report another parent
				// type, with RBODY as the default.
				return this.ParentTypeImpl;
			}
		}

		protected virtual MarkerParentType ParentTypeImpl
		{
			get
			{
				return MarkerParentType.RBODY;
			}
		}
		public MarkerReferenceFrameType ReferenceFrameType
		{
			get { return MarkerReferenceFrameType.RBody; }
		}

		#endregion

		#region IConnectable 멤버

		TMatrix IConnectable.Center
		{
			// Relies on CenterMarker being set, which FixUp ensures by creating one when it is
			// missing.
			get { return this.Property.CenterMarker.TransformationMatrix; }
		}

		public string ConnectableName
		{
			get { return base.Name; }
		}

		public string ConnectableFullName
		{
			get { return base.FullName; }
        }

		public string ConnectablePostfixName
		{
            // Both setters discard the value, so the name and position always come from the entity
            // itself.
            set { }
		}

        public Vector ConnectablePosition
        {
            set { }
        }

		public ObjectBase ConnectableBody
		{
			// ConnectableBody and Body both return the instance, because a body is its own body.
			get { return this; }
		}

		public IBody Body
		{
			get { return this; }
		}
		#endregion

		#region Body에 대하여

		//강체 판단하는 부분, 공통으로 넣어줌...(human-body이면 child_log에 따로 제공 하는 것이 아니라 여기도 필요함)
		protected virtual bool GetGeomModelNavigatorInfo(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, BodyProperty bodyProp, IXRANEX.Managed.CAD.Body body)
		{
			// The element is created every time but appended only for a non-null body, and the
			// method returns true in both cases.
			System.Xml.XmlElement eiEle = xmlDom.CreateElement("EntityInfo");

			if (body != null)
			{
				// The key is written as uppercase hex, so key 255 becomes "0xFF"; feat_name and
				// type both hold the runtime type name.
				string strId = "0x" + body.Key.ToUInt64().ToString("X");
				string strType = body.GetType().Name;


				eiEle.SetAttribute("key", strId);
				eiEle.SetAttribute("feat_name", strType);
				eiEle.SetAttribute("type", strType);
				eiEle.SetAttribute("use_name", "feat_name");

				xmlEle.AppendChild(eiEle);
			}
			return true;
		}

		protected bool GetGeneralMarkerInfo(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, Marker marker)
		{
			try
			{
				//common child information
				System.Xml.XmlElement eiEle = xmlDom.CreateElement("EntityInfo");
				// If the marker's base navigator info fails, this returns false without appending
				// anything.
				if (false == ((INavigatorItem)marker).GetModelNavigatorInformationBase(xmlDom, eiEle, true)) return false;

				xmlEle.AppendChild(eiEle);

				return true;
			}
			catch (System.Exception ex)
			{
                // Any exception is shown in an error message box and turned into a false result
                // instead of propagating.
                System.Windows.Forms.MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return false;
			}
		}

		#endregion

		#region IReferencable 멤버

		void IReferencable.Instantiate(Reference reference, Canvas canvas)
		{
			// A body reference cannot be instantiated, so calling this always throws.
			throw new NotSupportedException();
		}

		void IReferencable.MakeReference(LinkedList<Reference> lstRef)
		{
			this.MakeReferenceImpl(lstRef);
		}

		bool IReferencable.Referencable
		{
			get { return this.ReferencableImpl; }
		}

		bool IReferencable.Visible
		{
			// Body references always report themselves as not visible.
			get { return false; }
		}

		#endregion

		#region IVisible 멤버

		[XmlIgnore]
		public override Layer Layer
		{
			get
			{
				// GetLayerImpl returns null by default, while the setter pushes the layer down to
				// the center marker and every marker.
				return this.GetLayerImpl();
			}
			set
			{
				this.SetLayerImpl(value);
			}
		}

		protected virtual void MakeReferenceImpl(LinkedList<Reference> lstRef)
		{
			// References are added in this order: the connectable body, then its center marker,
			// then each marker in list order.
			lstRef.AddLast(new ReferenceConnectable(this));

			lstRef.AddLast(new ReferenceMarker(this.Property.CenterMarker));

			foreach (Marker m in this.Property.Markers)
			{
				lstRef.AddLast(new ReferenceMarker(m));
			}
		}
		protected virtual bool ReferencableImpl
		{
			get { return true; }
		}

		public override bool FixUp(IXRANEX.Managed.ObjectBase ob)
		{
			// Re-links every marker to this body. A missing center marker is replaced by a new
			// CenterMarker, so later members that dereference it have one.
			foreach (Marker m in this.Property.Markers)
			{
				m.ParentConnectable = this;
			}

			if (null != this.Property.CenterMarker)
			{
				this.Property.CenterMarker.ParentConnectable = this;
			}
			else
			{
				this.Property.CenterMarker = new CenterMarker();
			}

			return base.FixUp(ob);
		}


		public override void GetArgumentList(LinkedList<ObjectBase> lstObj)
		{
			// Base arguments come first, then the center marker, then the markers. Null checks
			// here let this method work even without a center marker or marker list.
			base.GetArgumentList(lstObj);

			if (null != this.Property.CenterMarker)
			{
				lstObj.AddLast(this.Property.CenterMarker);
			}

			if (null != this.Property.Markers)
			{
				foreach (Marker m in this.Property.Markers)
				{
					lstObj.AddLast(m);
				}
			}
		}

		protected override void OnUpdatePropertyImpl(IXRANEX.Managed.Property prop, LinkEventArgs arg)
		{
			// Every property update is re-raised as this body's own update with the same
			// arguments.
			this.raise_OnUpdate(this, arg);
		}

		protected virtual Layer GetLayerImpl()
		{
			return null;
		}

		protected virtual void SetLayerImpl(Layer layer)
		{
			IVisibleImpl.SetLayer(this.Property.CenterMarker, layer);
			foreach (Marker m in this.Property.Markers)
			{
				IVisibleImpl.SetLayer(m, layer);
			}
		}
		#endregion

		#region IEntityRelation 멤버

		IEnumerable<ObjectBase> IXRANEX.Managed.IEntityRelation.GetChildList()
		{
			// The child list is built as connectors first, then sub-entities, each preceded by its
			// own children, then relations, then the center marker's children. Only sub-entities
			// are checked for duplicates.
			List<ObjectBase> lstRelationShip = new List<ObjectBase>();

			lstRelationShip.AddRange(this.GetConnectorList(this.UntypedEventCore.GetInvocationDestroyTargetList()));

			// Listeners fill SubEntityList and RelationList. Solid and ground properties forward
			// the same args to their geometry through GeomUpdate.
			GetRelationInfoEventArgs arg = new GetRelationInfoEventArgs();
			this.raise_OnUpdate(this, arg);
            if (this.Property is SolidBodyProperty) (this.Property as SolidBodyProperty).GeomUpdate(arg);
            if (this.Property is GroundBodyProperty) (this.Property as GroundBodyProperty).GeomUpdate(arg);
            foreach (ObjectBase sub in arg.SubEntityList)
			{
				if (sub is IXRANEX.Managed.IEntityRelation)
				{
					lstRelationShip.AddRange((sub as IXRANEX.Managed.IEntityRelation).GetChildList());
				}
				
				if (false == lstRelationShip.Contains(sub))
				{
					lstRelationShip.Add(sub);
				}
			}

			lstRelationShip.AddRange(arg.RelationList);
			// Requires the center marker to implement IEntityRelation, since the `as` result is
			// used without a null check.
			lstRelationShip.AddRange((this.Property.CenterMarker as IXRANEX.Managed.IEntityRelation).GetChildList());

			return lstRelationShip;
		}
		private List<ObjectBase> GetConnectorList(List<ObjectBase> target)
		{
			// Keeps a target only if it is a Marker whose Container is an IConnector. The
			// connector's name must resolve in the document to an object equal to it, and it must
			// not already be in the list, so connectors that don't resolve by name are left out.
			List<ObjectBase> lstConnector = new List<ObjectBase>();
			foreach (ObjectBase ob in target)
			{
				Marker m = ob as Marker;
				if (null != m)
				{
					IConnector c = m.Container as IConnector;
					if (null != c)
					{
						//unnamed connector을 예방 하기 위한...
						ObjectBase obtmp = this.Document.FindLocal((c as INamed).Name);
						if ((null != obtmp) && (false == lstConnector.Contains(c as ObjectBase)))
						{
							/*2010-10-18, 매트릭스 연산으로 연결된 객체가 동일한지 비교 내부정보까지 소스 추가작업 필요 #4949*/
							if (obtmp.Equals(c))
								lstConnector.Add(c as ObjectBase);
						}
					}
				}
			}

			return lstConnector;
		}

		#endregion

		public override List<IXRANEX.Managed.IEventProvider> GetTargetListForUpdate()
		{
			// The result is built in this order: base targets, the center marker's targets, each
			// marker's targets, each geometry body's targets, then destroy targets. Only the
			// destroy targets are filtered.
			List<IXRANEX.Managed.IEventProvider> lst = base.GetTargetListForUpdate();

			List<IXRANEX.Managed.IEventProvider> lstCenter = this.Property.CenterMarker.GetTargetListForUpdate();

			List<IXRANEX.Managed.IEventProvider> lstMarker = new List<IXRANEX.Managed.IEventProvider>();
			foreach (Marker m in this.Property.Markers)
			{
				List<IXRANEX.Managed.IEventProvider> lstProperties = m.GetTargetListForUpdate();
				lstMarker.AddRange(lstProperties);
			}

			List<IXRANEX.Managed.IEventProvider> lstFinal = new List<IXRANEX.Managed.IEventProvider>();
			lstFinal.AddRange(lst);
			lstFinal.AddRange(lstCenter);
			lstFinal.AddRange(lstMarker);

			
			foreach (CAD.Body body in this.Geometry)
			{
				List<IXRANEX.Managed.IEventProvider> lstGeom = body.GetTargetListForUpdate();
				lstFinal.AddRange(lstGeom);
			}

			// Destroy targets that are this Property or its CenterMarker, or whose
			// SkipUpdateObjectImpl returns true, are excluded. Earlier lists are not checked for
			// duplicates.
			List<ObjectBase> lstExcept = new List<ObjectBase>();
			lstExcept.Add(this.Property);
			lstExcept.Add(this.Property.CenterMarker);
			//property, centerMarker 를 찾아 제거해야함.

			List<ObjectBase> invocationList = this.UntypedEventCore.GetInvocationDestroyTargetList();

			foreach (ObjectBase ob in invocationList)
			{
				if (false == lstExcept.Contains(ob) &&
					false == ob.SkipUpdateObjectImpl())
				{
					lstFinal.Add(ob);
				}
			}

			return lstFinal;
		}

		#region geometry

		[XmlIgnore]
		public virtual List<IXRANEX.Managed.CAD.Body> Geometry
		{
			get 
			{
				// A new empty list is returned on each call, so adding to the result never changes
				// the body.
				return new List<IXRANEX.Managed.CAD.Body>();
			}
		}

		#endregion

	}
}
