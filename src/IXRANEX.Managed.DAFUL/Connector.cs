/*
 * Defines an abstract connector entity that owns a base marker and an action marker, plus the
 * helpers that attach those markers to two connectable objects. Each marker sits in a Child
 * wrapper owned by the connector. Marker changes come back through LinkRequestUpdate and are
 * re-raised as the connector's own update, and destroy requests are unwrapped to their innermost
 * argument before being passed on. The connector draws one icon built from both marker matrices
 * and passes transform queries to its markers. MultiObjectConnectorConnection.GetConnection takes
 * the connector held in Connection, makes sure it has both markers, attaches them to the base and
 * action objects and places each through its ConnectorMarkerTransformBase; Reset detaches them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;
using IXRANEX.Managed;
using IXRANEX.Managed.Simulation;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Render2D;
using IXRANEX.Managed.Render3D;
using IXRANEX.Managed.Utility;
using VMD = IXRANEX.Managed.DAFUL;

namespace IXRANEX.Managed.DAFUL
{
    #region 結合子
    /// <summary>
    /// Generic connector entity whose position and relations come entirely from its two markers;
    /// most members below either forward to the markers or combine their results with the base
    /// Entity behaviour.
    /// </summary>
    [Serializable]
    public abstract class Connector<TProperty> : Entity<TProperty>, IDraw, IDrawIcon, IReferencable, ITransformable, IConnector, IEntityRelation, IArgument where TProperty : Property, new()
    {
        /// <summary>
        /// Only the wrappers are created here, so both markers stay empty until Initialize or a
        /// setter assigns them.
        /// </summary>
        protected Connector() : base()
        {
            m_MarkerBase = new Child<Marker, ObjectBase.Update>(this);
            m_MarkerAction = new Child<Marker, ObjectBase.Update>(this);
            this.IsHide = false;
        }
        /// <summary>
        /// Creates both markers at once, named from resource text, and assigns them through the
        /// setters so each assignment raises an AfterSet update.
        /// </summary>
        public Connector(string strName) : base(strName)
        {
            m_MarkerBase = new Child<Marker, ObjectBase.Update>(this);
            m_MarkerAction = new Child<Marker, ObjectBase.Update>(this);

            this.BaseMarker = new Marker(Resource.GetText("ID_NAME_BaseMarkerCore"));
            this.ActionMarker = new Marker(Resource.GetText("ID_NAME_ActionMarkerCore"));

            this.IsHide = false;
        }

        /// <summary>
        /// The base is initialized first. A marker that is still missing, for example after the
        /// parameterless constructor, is created before it is initialized, so both markers always
        /// use the same conversion factor as the connector.
        /// </summary>
        public override void Initialize(Unit.ConvertFactor factor)
        {
            base.Initialize(factor);
            if (BaseMarker == null) m_MarkerBase.Object = new Marker(Resource.GetText("ID_NAME_BaseMarkerCore"));
            BaseMarker.Initialize(factor);
            if (ActionMarker == null) m_MarkerAction.Object = new Marker(Resource.GetText("ID_NAME_ActionMarkerCore"));
            ActionMarker.Initialize(factor);
        }

        /// <summary>
        /// Merges the connector's own update targets with those of each marker. The connector's
        /// EventCore is removed from each marker list because it already comes from the base list;
        /// List.Remove drops only the first match. The order is connector, then base marker, then
        /// action marker.
        /// </summary>
        public override List<IEventProvider> GetTargetListForUpdate()
        {
            List<IEventProvider> lstEventProvider = base.GetTargetListForUpdate();
            List<IEventProvider> lstBaseMarker = BaseMarker.GetTargetListForUpdate();
            lstBaseMarker.Remove(this.EventCore);
            List<IEventProvider> lstActionMarker = ActionMarker.GetTargetListForUpdate();
            lstActionMarker.Remove(this.EventCore);

            List<IEventProvider> lstAll = new List<IEventProvider>();
            lstAll.AddRange(lstEventProvider);
            lstAll.AddRange(lstBaseMarker);
            lstAll.AddRange(lstActionMarker);
            return lstAll;
        }

        #region Data members

        /// <summary>
        /// Wrapper that owns the base marker; assigning a new Marker goes through its Object
        /// property so ownership stays with this connector.
        /// </summary>
        Child<Marker, ObjectBase.Update> m_MarkerBase;
        /// <summary>
        /// Setting a marker notifies this connector with AfterSet, which reaches listeners through
        /// LinkRequestUpdate.
        /// </summary>
        public Marker BaseMarker
        {
            get { return (Marker)m_MarkerBase; }
            set
            {
                m_MarkerBase.Object = value;
                LinkRequestUpdate(BaseMarker, new LinkEventArgs(NotifyReason.AfterSet));
            }
        }
        Child<Marker, ObjectBase.Update> m_MarkerAction;
        public Marker ActionMarker
        {
            get { return (Marker)m_MarkerAction; }
            set
            {
                m_MarkerAction.Object = value;
                LinkRequestUpdate(ActionMarker, new LinkEventArgs(NotifyReason.AfterSet));
            }
        }

        #region ModelNavigator Icon用情報生成(IDrawIcon)の実装
        /// <summary>
        /// Null by default; derived connectors can override it to name the marker their navigator
        /// icon refers to.
        /// </summary>
        virtual public IMarker ConnectorReferenceMarker { get { return null; } }
        
        #endregion

        #region Observer

        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            // 各Markerへの要求を抑止
            // 各Markerは、自身がPartに組み込まれた時 BeforeTransform を 得ることにより、本エラーを抑止しているが、すべてをTransform経由に作れるわけもないので、ここで抑止する
            if (arg.Reason == NotifyReason.BeforeTransform
             || arg.Reason == NotifyReason.Transformed) return;

            // Any other reason goes to the base handler and is then raised again as this
            // connector's update. The original argument is nested inside and the notifier is
            // recorded, so listeners can see which marker changed.
            base.LinkRequestUpdate(objNotifier, arg);

            raise_OnUpdate(this, new LinkEventArgs(arg.Reason, arg, arg, objNotifier));
        }
        /// <summary>
        /// Walks down the InnerEventArgument chain to the innermost argument, so the destroy type
        /// is checked on the deepest cause. From here on, that innermost argument is used instead
        /// of the wrapper.
        /// </summary>
        public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
        {
            if(arg != null && arg.InnerEventArgument != null)
            {
                do
                {
                    arg = arg.InnerEventArgument;
                } while (arg.InnerEventArgument != null);
            }
            DestroyEventArgs destoryArg = arg as DestroyEventArgs;
            // For a complete destroy with no notifier, the connector raises its own OnDestroy and
            // then falls through to the base with a null notifier. With a notifier, the base
            // handler gets this connector as notifier and returns. Any other case passes the
            // original notifier.
            if (destoryArg != null && DestroyType.Complete == destoryArg.Type)
            {
				if (objNotifier == null) {
					raise_OnDestroy(this, arg);
				}else{
					base.LinkRequestDestroy(this,arg);
					return;
			}
			}

            base.LinkRequestDestroy(objNotifier, arg);
        }

        #endregion

        /// ModelNavigator用情報生成
        /// <summary>
        /// ModelNavigator用情報生成
        /// 親クラスでも実装してあるので、コールされた場合は親クラスの処理を行い、
        /// 子クラスの処理を実行する
        /// </summary>
        /// <param name="xmlDom"></param>
        /// <param name="xmlEle"></param>
        /// <param name="bHasChild"></param>
        /// <returns></returns>
        protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
        {
            // 拘束等のConnectorのOwnerのみ、顕在的に表示し、それ以外(例：ボールジョイントとチェインドライブの歯車マーカー)は表示しない
            if (this.Owner != null && this.Owner is MultiObject){return false;}

            // When the base writes nothing, the method stops before the markers are added.
            // Otherwise both markers are appended under the same element as children.
            if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
            {
                return false;
            }
            (BaseMarker as INavigatorItem).GetModelNavigatorInformationImpl(xmlDom, xmlEle, true);
            (ActionMarker as INavigatorItem).GetModelNavigatorInformationImpl(xmlDom, xmlEle, true);
#region 内包オブジェクト用処理
			// 2014/10/03 編集中物体の削除チェックの追加
			// 結合子のEntityInfoの削除要求フラグを下げる
			XmlElement xmlItem = null;
			// SelectNodes("EntityInfo") matches only direct children of xmlEle. An attribute that
			// is already present keeps its value; only missing ones are set.
			XmlNodeList xmlNodeEntityInfo = xmlEle.SelectNodes("EntityInfo");
			foreach(XmlNode xmlNode in xmlNodeEntityInfo)
			{
				xmlItem = xmlNode as XmlElement;
				if(xmlItem.Attributes["not_delete"] == null)
				{
					xmlItem.SetAttribute("not_delete","0x0");
				}
			}
#endregion
            return true;
        }
        #endregion
        #region Render(IDraw, IDrawIGon)の実装ならびに派生クラス向けのテンプレートメソッドArrowType、ColorName、SetDisplayMessageImpl

        /// <summary>
        /// Nothing is drawn while hidden or while either marker is missing. The icon carries the
        /// runtime type name, the two marker matrices in base-then-action order and the key in hex
        /// with a "0x" prefix; a key of 255 becomes "0xFF".
        /// </summary>
        public virtual void Draw(Canvas canvas)
        {
            if (IsHide)
            {
                return;
            }
            IconInfo iinfo = new IconInfo();
            iinfo.Type = this.GetType().ToString();
            if (BaseMarker == null)
            {
                return;
            }
            if (ActionMarker == null)
            {
                return;
            }
            TMatrix matBase = this.BaseMarker.Transformation.TransformationMatrix;
            TMatrix matAction = this.ActionMarker.Transformation.TransformationMatrix;
            TMatrix[] objs = new TMatrix[2] { matBase, matAction };
            iinfo.Transforms = objs;
            iinfo.Key = "0x" + this.Key.ToUInt64().ToString("X");
            canvas.DrawIcon(iinfo);
        }

        #region XmlSerialize
        /// <summary>
        /// Private flag behind the serialized Hide property; Hide also marks the object modified on
        /// every set, even when the value does not change.
        /// </summary>
        bool IsHide { get; set; }

		[XmlElement("IsHide")]
        public bool Hide
		{
			get
			{
				return IsHide;
			}
			set
			{
                SetModified();
				IsHide = value;
			}
		}
        #endregion

        // アイコンを再生成する
        public virtual void ReDraw()
        {
            // Raises this connector's update first, then asks each existing marker to update with
            // a null notifier so their icons are rebuilt as well.
            raise_OnUpdate(this, new LinkEventArgs(NotifyReason.AfterSet));
            if (this.ActionMarker != null)
            {
                ActionMarker.LinkRequestUpdate(null, new LinkEventArgs(NotifyReason.AfterSet));
            }
            if (this.BaseMarker != null)
            {
                BaseMarker.LinkRequestUpdate(null, new LinkEventArgs(NotifyReason.AfterSet));
            }
        }
        void IDrawIcon.ReDrawForHistory()
        {
            this.ReDraw();
        }
        #endregion

        #region INavigatorItem
        /// <summary>
        /// Markers are checked before the base lookup; if both markers share the name, the base
        /// marker is returned.
        /// </summary>
        public override ObjectBase FindLocal(string strName)
        {
            if (this.BaseMarker != null && strName == this.BaseMarker.Name) return this.BaseMarker;
            if (this.ActionMarker != null && strName == this.ActionMarker.Name) return this.ActionMarker;
            return base.FindLocal(strName);
        }
        #endregion

        #region IReferencable
        public void Instantiate(Reference reference, Canvas canvas)
        {
            IReferencableImpl.Instantiate(this, reference, canvas);
        }
        /// <summary>
        /// Adds three references in a fixed order: the connector, its base marker, then its action
        /// marker.
        /// </summary>
        public void MakeReference(LinkedList<Reference> lstRef)
        {
            lstRef.AddLast(new Reference(this));
            lstRef.AddLast(new ReferenceMarker(BaseMarker));
            lstRef.AddLast(new ReferenceMarker(ActionMarker));
        }
        public bool Referencable { get { return true; } }

        #endregion

        #region Transformable

        public bool Visible { get { return true; } }

        /// <summary>
        /// The connector has no transform of its own; a transform query is answered by asking the
        /// base marker and then the action marker.
        /// </summary>
        void ITransformable.CanBeTransformed(QueryTransform query)
        {
            ITransformable transf;
            transf = this.BaseMarker;
            transf.CanBeTransformed(query);
            transf = this.ActionMarker;
            transf.CanBeTransformed(query);
        }

        /// <summary>
        /// Ignores the matrix; moving a connector happens only through its markers.
        /// </summary>
        void ITransformable.Transform(TMatrix matT)
        {
            return;
        }

        #endregion

        #region Visibleインターフェースの実装
        [XmlIgnore]
        public override global::IXRANEX.Managed.Layer Layer
        {
            get { return this.GetLayerImpl(); }
            set { this.SetLayerImpl(value); }
        }
        /// <summary>
        /// Get前提：lock(this)を前提とする。
        /// </summary>
        /// <returns></returns>
        protected virtual Layer GetLayerImpl()
        {
            return IVisibleImpl.GetLayer(this);
        }
        /// <summary>
        /// Applies the layer to the connector and to both markers so they are always shown or
        /// hidden together.
        /// </summary>
        protected virtual void SetLayerImpl(Layer layer)
        {
            IVisibleImpl.SetLayer(this, layer);
            IVisibleImpl.SetLayer(this.BaseMarker, layer);
            IVisibleImpl.SetLayer(this.ActionMarker, layer);
        }
        #endregion

        #region IConnector メンバ

        /// <summary>
        /// Exposes the object the marker is attached to, or null when that object does not
        /// implement INamed.
        /// </summary>
        INamed IConnector.ActionMarkerParent
        {
            get
            {
                return this.ActionMarker.ParentConnectable as INamed;
            }
        }

        INamed IConnector.BaseMarkerParent
        {
            get
            {
                return this.BaseMarker.ParentConnectable as INamed;
            }
        }
        /// <summary>
        /// Assigning null clears the marker through the public setter. A non-null marker gets a
        /// fresh wrapper if none is set, is assigned and is then initialized with the document's
        /// initial conversion factor.
        /// </summary>
        Marker IConnector.BaseMarker
        {
            get
            {
                return this.BaseMarker;
            }
            set
            {
                if (value == null)
                {
                    this.BaseMarker = null;
                    return;
                }
                if (value != null)
                {
                    if (this.BaseMarker == null)
                    {
                        this.m_MarkerBase = new Child<Marker, ObjectBase.Update>(this);
                    }
                    this.BaseMarker = value;
                    this.BaseMarker.Initialize(Document.InitialConvertFactor);
                }
            }
        }

        /// <summary>
        /// Same rules as the base marker setter, applied to the action marker.
        /// </summary>
        Marker IConnector.ActionMarker
        {
            get
            {
                return this.ActionMarker;
            }
            set
            {
                if (value == null)
                {
                    this.ActionMarker = null;
                    return;
                }
                if (value != null)
                {
                    if (this.ActionMarker == null)
                    {
                        this.m_MarkerAction = new Child<Marker, ObjectBase.Update>(this);
                    }
                    this.ActionMarker = value;
                    this.ActionMarker.Initialize(Document.InitialConvertFactor);
                }
            }
        }
        #endregion

        /// <summary>
        /// Lists the objects each marker is attached to, and then, for each one, either the
        /// contactable's Connectable or the connectable's body. A NotImplementedException from
        /// ConnectableBody is swallowed, so such parents add nothing extra. An entry is null when a
        /// cast to ObjectBase fails.
        /// </summary>
        IEnumerable<ObjectBase> IEntityRelation.GetChildList()
        {
            List<ObjectBase> objList = new List<ObjectBase>();
            objList.Add(this.BaseMarker.ParentConnectable as ObjectBase);
            objList.Add(this.ActionMarker.ParentConnectable as ObjectBase);

            if (this.BaseMarker.ParentConnectable is IContactableRigid)
            {
                IContactableRigid contactable = this.BaseMarker.ParentConnectable as IContactableRigid;
                objList.Add(contactable.Connectable as ObjectBase);
            }
            else if (this.BaseMarker.ParentConnectable != null)
            {
                IConnectable connectable = this.BaseMarker.ParentConnectable;
                try
                {
                    objList.Add(connectable.ConnectableBody);
                }
                catch (NotImplementedException)
                { }
            }

            if (this.ActionMarker.ParentConnectable is IContactableRigid)
            {
                IContactableRigid contactable = this.ActionMarker.ParentConnectable as IContactableRigid;
                objList.Add(contactable.Connectable as ObjectBase);
            }
            else if (this.ActionMarker.ParentConnectable != null)
            {
                IConnectable connectable = this.ActionMarker.ParentConnectable;
                try
                {
                    objList.Add(connectable.ConnectableBody);
                }
                catch (NotImplementedException)
                { }
            }
            return objList;
        }

        /// <summary>
        /// Empty by default; derived connectors override it with their own reference type.
        /// </summary>
        public virtual string ReferenceType { get { return String.Empty; } }
    }
    #endregion

    #region コネクションマーカー用トランスフォームインターフェース
    /// <summary>
    /// Computes a marker placement matrix for one object relative to a supporting object.
    /// GetConnection calls it with (base, action) for the base marker and with (action, base) for
    /// the action marker.
    /// </summary>
    [Serializable]
    public abstract class ConnectorMarkerTransformBase : LinkContainer
    {
        abstract public TMatrix CalcMarkerTransform(ObjectBase ob, ObjectBase obSupport);
        public ConnectorMarkerTransformBase() : base() { }
        public ConnectorMarkerTransformBase(IOwned owner) : base(owner){ }
    }
    #endregion
    #region コネクション マーカー用トランスフォーム 重心から指定距離

    [Serializable]
    public partial class ConnectrMarkerTransformFromCenter : ConnectorMarkerTransformBase
    {
        /// <summary>
        /// Selects the frame the stored offset is measured from; MassCenter is the default set by
        /// both constructors.
        /// </summary>
        public enum RefFrameType
        {
            MassCenter,
            AssemblyRefFrame
        }

        /// <summary>
        /// Offset from the chosen reference frame; it starts as a new TransformMatrix and is
        /// serialized polymorphically through TransformFromCenter.
        /// </summary>
        private Child<TransformBase, None> transf;
        public ConnectrMarkerTransformFromCenter() : base() 
        { 
            this.transf = new Child<TransformBase, None>(this, new TransformMatrix());
            CenterType = RefFrameType.MassCenter;
        }
        public ConnectrMarkerTransformFromCenter(IOwned owner)
            : base(owner) 
        {
            this.transf = new Child<TransformBase, None>(this, new TransformMatrix());
            CenterType = RefFrameType.MassCenter;
        }
        RefFrameType CenterType { get; set; }

        [XmlElement("CenterType")]
        public RefFrameType TypeOfCenter
        {
            get { return CenterType; }
            // Marks the object modified before storing, so a deserialized value also counts as a
            // change.
            set { SetModified(); CenterType = value; }
        }

        [XmlElement(typeof(AbstractXmlSerializer<TransformBase>))]
        public TransformBase TransformFromCenter
        {
            get { return transf; }
            set { transf.Object = value; }
        }
    }
    #endregion

    #region ConnectorConnection
    /// <summary>
    /// Holds one object, serialized polymorphically, that derived classes connect between a base
    /// object and an action object.
    /// </summary>
    [Serializable]
    public abstract class MultiObjectConnection : LinkContainer
    {
        /// <summary>
        /// Child wrapper that owns the held object; setting Connection replaces the wrapped object.
        /// </summary>
        private Child<ObjectBase, None> connection;

        public MultiObjectConnection():this(null){}

        public MultiObjectConnection(ObjectBase ob)
        {
            this.connection = new Child<ObjectBase, None>(this, ob);
        }

		[XmlElement(typeof(AbstractXmlSerializer<ObjectBase>))]
        public ObjectBase Connection
        {
            get { return connection; }
            set { connection.Object = value; }
        }

        abstract public ObjectBase GetConnection(object obBase,object obAction);
        abstract public void Reset();
    }

    [Serializable]
    public class MultiObjectConnectorConnection : MultiObjectConnection
    {
        /// <summary>
        /// Both placement strategies start as ConnectrMarkerTransformFromCenter and can be replaced
        /// through the serialized properties.
        /// </summary>
        private Child<ConnectorMarkerTransformBase, None> transfBase;
        private Child<ConnectorMarkerTransformBase, None> transfAction;

        public MultiObjectConnectorConnection()
        {
            this.transfBase = new Child<ConnectorMarkerTransformBase, None>(this, new ConnectrMarkerTransformFromCenter());
            this.transfAction = new Child<ConnectorMarkerTransformBase, None>(this, new ConnectrMarkerTransformFromCenter());
        }

        public MultiObjectConnectorConnection(ObjectBase ob):base(ob)
        {
            this.transfBase = new Child<ConnectorMarkerTransformBase, None>(this, new ConnectrMarkerTransformFromCenter());
            this.transfAction = new Child<ConnectorMarkerTransformBase, None>(this, new ConnectrMarkerTransformFromCenter());
        }

        /// <summary>
        /// Checks run in order: a null argument throws ArgumentNullException, an argument that is
        /// not IConnectable throws ArgumentException, and a Connection that is not an IConnector
        /// (including null) throws InvalidOperationException. Missing markers are created through
        /// the interface setter, which also initializes them.
        /// </summary>
        public override ObjectBase GetConnection(object obBase, object obAction)
        {
            if (obBase == null || obAction == null) throw new ArgumentNullException();
            if (!typeof(IConnectable).IsInstanceOfType(obBase) || !typeof(IConnectable).IsInstanceOfType(obAction)) throw new ArgumentException();
            if (!typeof(IConnector).IsInstanceOfType(this.Connection)) throw new InvalidOperationException();

            IConnector connector = (IConnector)this.Connection;
            if (connector == null) throw new ArgumentNullException();
            if (connector.BaseMarker == null) connector.BaseMarker = new Marker(Resource.GetText("ID_NAME_BaseMarkerCore"));
            if (connector.ActionMarker == null) connector.ActionMarker = new Marker(Resource.GetText("ID_NAME_ActionMarkerCore"));

            // Each marker is attached to its own object and positioned relative to the other
            // object, so the two markers mirror the argument order.
            connector.BaseMarker.ParentConnectable = (IConnectable)obBase;
            connector.BaseMarker.Transformation = new TransformMatrix(BaseMarkerTransform.CalcMarkerTransform(obBase as ObjectBase, obAction as ObjectBase));
            connector.ActionMarker.ParentConnectable = (IConnectable)obAction;
            connector.ActionMarker.Transformation = new TransformMatrix(ActionMarkerTransform.CalcMarkerTransform(obAction as ObjectBase, obBase as ObjectBase));
        
            return this.Connection;
        }
        /// <summary>
        /// Clears both markers through the interface setter; when Connection is null the cast gives
        /// null and nothing happens.
        /// </summary>
        public override void Reset()
        {
            IConnector connector = (IConnector)this.Connection;
            if (connector == null) return;
            connector.BaseMarker = null;
            connector.ActionMarker = null;
        }

        /// <summary>
        /// The two placement strategies are written under separate element names so base and action
        /// settings load back into the right slot.
        /// </summary>
        [XmlElement("BaseMarkerTransform", typeof(AbstractXmlSerializer<ConnectorMarkerTransformBase>))]
        public ConnectorMarkerTransformBase BaseMarkerTransform
        {
            get { return transfBase; }
            set { transfBase.Object = value; }
        }

        [XmlElement("ActionMarkerTransform", typeof(AbstractXmlSerializer<ConnectorMarkerTransformBase>))]
        public ConnectorMarkerTransformBase ActionMarkerTransform
        {
            get { return transfAction; }
            set { transfAction.Object = value; }
        }
    }
    #endregion

}
