/*
 * Group keeps model objects in a link collection it owns and exposes them through the Objects
 * array, which the other members read as a fresh snapshot. Enabled, the IVisible layer and the
 * named group actions all work by applying a change to each member or by combining the members'
 * states. Actions live in a static dictionary that all groups share, filled by the static
 * constructor and looked up by name. After deserialization, any links held in the Obsolete-marked
 * list are moved into the collection.
 */
using System;

using System.Linq;

using System.Collections.Generic;


using System.Xml.Serialization;

using System.Xml;

using System.Windows.Forms;

using System.Diagnostics;

namespace IXRANEX.Managed.DAFUL

{
    [Serializable()]
    public class Group : SubEntity, IVisible, IArgument, IMultiChangable

    {
        /// <summary>
        /// Read only by OnDeserialization, which moves any links it holds into m_ObjectCollection
        /// and then sets it to null.
        /// </summary>
        [Obsolete]
        private List<Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>> m_lstLnkObject;   

        /// <summary>
        /// Holds the member links and is created with the group as its owner by both constructors.
        /// </summary>
        [ReservableDestroy()]
        private Collections.LinkListCollection<ObjectBase, Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>, List<Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>>> m_ObjectCollection;   

        /// <summary>
        /// Shared by every Group and keyed by GroupActionBase.Name, so each name has at most one
        /// action.
        /// </summary>
        private static Dictionary<string, GroupActionBase> m_dicActions = new Dictionary<string, GroupActionBase>();
        public Group()
        {
            m_ObjectCollection = new Collections.LinkListCollection<ObjectBase, Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>, List<Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>>>(this);
        }   

        public Group(string strName)   :   base(strName)    
        {
            m_ObjectCollection   =   new Collections.LinkListCollection<ObjectBase,   Link<ObjectBase,   ObjectBase.Update,   ObjectBase.Destroy,   ObjectBase.None>,   List<Link<ObjectBase,   ObjectBase.Update,   ObjectBase.Destroy,   ObjectBase.None>>>(this);
        }
        /// <summary>
        /// Runs once before Group is first used and registers the Enable, Visible and Symmetric
        /// actions, so later AddAction calls with these names are ignored.
        /// </summary>
        static Group()
        {
            AddAction(new EnableGroupAction());
            AddAction(new VisibleGroupAction());
            AddAction(new SymmetricGroupAction());
        }   

        /// <summary>
        /// Calls the base first, then raises the document's child-updated event with this group's
        /// navigator information; nothing is raised when the group has no document.
        /// </summary>
        protected override void UpdateAfterReserve()
        {
            base.UpdateAfterReserve();   

            INavigatorItem nav = this;
            string ni = nav.GetModelNavigatorInformation();
            Document doc = this.Document;   
            if (doc != null)
            {
                doc.raise_OnChildUpdated(this, new DocumentEventArgs(ni));
            }
        }   

        /// <summary>
        /// The base runs first; if the old list was filled, the collection is rebuilt from it and
        /// the list is cleared. Any exception is written to Trace and swallowed, so the group keeps
        /// whatever state it had reached.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            try
            {
                base.OnDeserialization(sender);   

                if (m_lstLnkObject != null)
                {
                    this.m_ObjectCollection = new Collections.LinkListCollection<ObjectBase, Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>, List<Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>>>(this, m_lstLnkObject);
                    m_lstLnkObject = null;
                }
            }
            catch (Exception ee)
            {
                Trace.WriteLine(ee.ToString());
            }
        }   

        /// <summary>
        /// Returns the base result unchanged; when the group has a document and non-null navigator
        /// information, it also passes that information to the document's ChildUpdate.
        /// </summary>
        public override bool FixUp(ObjectBase ob)
        {
            bool f = base.FixUp(ob);
            INavigatorItem nav = this;   

            if (nav != null && this.Document != null)
            {
                string nni = nav.GetModelNavigatorInformation();
                if (nni != null)
                {
                    ((Document3D)this.Document).ChildUpdate((ObjectBase)nav, nni);
                }
            }
            return f;
        }   

        #region 変更禁止　INavigatorItem の実装
        /// <summary>
        /// Returns false if the base fails. Otherwise, when bHasChild is set, it appends one
        /// EntityInfo element per member, filled with bHasChild false, so only one level of
        /// children is written. Exceptions are shown in a message box and give false.
        /// </summary>
        protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
        {
            try
            {
                if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
                {
                    return false;
                }   

                if (bHasChild)
                {
                    ObjectBase[] obs = Objects;
                    foreach (ObjectBase ob in obs)
                    {
                        XmlElement xmlChild = xmlDom.CreateElement("EntityInfo");
                        ((INavigatorItem)ob).GetModelNavigatorInformationBase(xmlDom, xmlChild, false);
                        xmlEle.AppendChild(xmlChild);
                    }
                }   

                return true;
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show(ee.Message,   IXRANEX.Managed.Utility.Resource.GetText("ID_CAPTION_ERROR"),   System.Windows.Forms.MessageBoxButtons.OK,   System.Windows.Forms.MessageBoxIcon.Hand);
                return false;
            }
        }   

        #endregion   

        #region IEnable の実装
        public override bool Enabled
        {
            // True when every IEnable member is enabled; members without IEnable are ignored, an
            // empty group reads as enabled, and the loop stops at the first disabled member.
            get
            {
                bool ret = true;
                ObjectBase[] obs = Objects;
                foreach (ObjectBase ob in obs)
                {
                    IEnable e = ob as IEnable;
                    if (e != null && !e.Enabled)   
                    {
                        ret = false;
                        break;
                    }
                }
                return ret;
            }
            // Sets the value on each IEnable member; unlike EnableGroupAction, this does not skip
            // Ground members.
            set
            {
                ObjectBase[] obs = Objects;
                foreach (ObjectBase ob in obs)
                {
                    IEnable e = ob as IEnable;
                    if (e != null)   
                    {
                        e.Enabled = value;
                    }
                }
            }
        }
        #endregion   

        #region プロパティ
        [XmlArray()]
        [XmlArrayItem(typeof(Linker<ObjectBase>)) ]   
        public ObjectBase[] Objects
        {
            get
            {
                // Each read builds a new array, so changes to that array do not change the group.
                if ((this.m_ObjectCollection != null) && this.m_ObjectCollection.Count <= 0)
                {
                    return new ObjectBase[0];
                }
                else
                {
                    return System.Linq.Enumerable.ToArray<ObjectBase>(m_ObjectCollection);
                }
            }   

            // Replaces the members: clears the collection, then adds each element of value in
            // order.
            set
            {
                this.m_ObjectCollection.Clear();
                foreach (ObjectBase ob in value)
                {
                    this.m_ObjectCollection.Add(ob);
                }
            }
        }
        #endregion   

        #region 型登録・問い合わせ・実行
        public void AddObject(   ObjectBase ob   )
        {
            this.m_ObjectCollection.Add(ob);
        }   

        public bool RemoveObject(   ObjectBase ob   )
        {
            return this.m_ObjectCollection.Remove(ob);
        }   

        /// <summary>
        /// The first action registered under a name stays, and a later one with the same Name is
        /// silently ignored, for every group.
        /// </summary>
        public static void AddAction(GroupActionBase action)
        {
            if (!m_dicActions.ContainsKey(action.Name))
            {
                m_dicActions.Add(action.Name,   action);
            }
        }   

        public static string[] ActionNames()
        {
            int i = 0;   
            string[] names = new string[m_dicActions.Count];
            foreach (string name in m_dicActions.Keys)
            {
                names[i++] = name;
            }
            return names;
        }   

        public void ExcuteAction(GroupActionBase action, bool bOnOff)
        {
            action.Action(Objects, bOnOff);
        }   

        /// <summary>
        /// Does nothing when the name is not registered.
        /// </summary>
        public void ExcuteAction(string actionName, bool bOnOff)
        {
            if (m_dicActions.ContainsKey(actionName))
            {
                ExcuteAction(m_dicActions[actionName], bOnOff);
            }
        }   

        /// <summary>
        /// An unknown name reads as true, and so does an empty group for the three built-in
        /// actions.
        /// </summary>
        public bool StateAction(string actionName)
        {
            if (m_dicActions.ContainsKey(actionName))
            {
                return m_dicActions[actionName].State(Objects);
            }
            else
            {
                return true;
            }
        }
        #endregion   

        #region IVisible の実装
        bool IVisible.FaceVisible { get { return false; } }

        Layer IVisible.Layer
        {
            get
            {
                return GetLayerImpl();
            }   

            set
            {
                SetLayerImpl(value);
            }
        }

        /// <summary>
        /// Throws when the group is not in a Document3D. An empty group reads as the active layer.
        /// Otherwise the result is the active layer if any IVisible member is on it, else the
        /// hidden layer. Example: members on the hidden layer and on a third layer give the hidden
        /// layer; adding one member on the active layer gives the active layer.
        /// </summary>
        protected virtual Layer GetLayerImpl()
        {
            // 子要素が1つでも見えてれば見えてる
            bool hide = true;
            Document3D doc = Document as Document3D;
            if (doc == null) throw new Exception("Document of Group object is null.");
            Layer visib = doc.LayerManager.ActiveLayer;
            Layer hiddenLayer = doc.LayerManager.HiddenLayer;
            ObjectBase[] obs = this.Objects;
            int i = obs.Length;

            if (i == 0)
            {
                return visib;
            }

            foreach (ObjectBase ob in obs)
            {
                if ( (ob is IVisible) && (((IVisible)ob).Layer == visib ))
                {
                    hide = false;
                }
            }
            if (hide)
                return hiddenLayer;
            else
                return visib;
        }   

        /// <summary>
        /// Moves every IVisible member to the given layer and leaves the other members as they are.
        /// </summary>
        protected virtual void SetLayerImpl(Layer layer)
        {
            ObjectBase[] obs = this.Objects;
            foreach (ObjectBase ob in obs)
            {
                if (ob is IVisible)
                {
                    ((IVisible)ob).Layer = layer;
                }
            }
        }
        #endregion   

        #region IArgument の実装
        public string ReferenceType { get { return IXRANEX.Managed.DAFUL.Properties.Resources.SIG_GROUP; } }
        #endregion
    }
}
