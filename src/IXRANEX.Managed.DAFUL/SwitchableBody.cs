/*
 * Stands in for several IConnectable bodies and forwards most connectable, marker-parent and
 * interface queries to whichever one is currently active. Connections are held as Link objects so
 * the body hears about updates and destruction of its connectables and children. Markers and
 * symmetric managers are owned through Child wrappers. Changing the active connectable re-parents
 * every marker onto it and mirrors the choice onto the symmetric partner body. Template reading
 * applies a stored active name only if the template lists the same connectable names as the body
 * already has.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using System.Xml.Serialization;
using System.Xml;
using System.ComponentModel;

using IXRANEX.Managed;
using IXRANEX.Managed.Collections;
using IXRANEX.Managed.Utility;
using IXRANEX.Managed.Operation;
using static IXRANEX.Managed.Unit;
using IXRANEX.Managed.Reporting;
using IXRANEX.Managed.Jobs;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.DAFUL.Operation;

using IXRANEX.Managed.DAFUL.Properties;

namespace IXRANEX.Managed.DAFUL
{
    /// <summary>
    /// The lumped physics entity to have plural links
    /// </summary>
    [Serializable]
    public class SwitchableBody : SubEntity, IMarkerCreatable, IConnectable, IMarkerParent, IEntityRelation, IHasBody, ITemplateObject, IArgument, IContainer, IReferencable, IInterface, IMultiChangable
    {
        /// <summary>
        /// One link per selectable connectable, kept in insertion order; the first entry becomes
        /// the default active connectable when none is chosen.
        /// </summary>
        private List<Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>> m_lstLnkConnectable;
        /// <summary>
        /// Excluded from serialization; OnDeserialization moves any value found here into
        /// m_lnkActiveConnectable and then clears it.
        /// </summary>
        [NonSerialized]
        private IConnectable m_activeConnectable;
        /// <summary>
        /// Holds the chosen connectable; a null Object here means "not chosen yet" and triggers
        /// lazy selection in the ActiveConnectableObject getter.
        /// </summary>
        private Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None> m_lnkActiveConnectable;


        /// <summary>
        /// Owned marker dictionary; its Object may be null until Initialize or OnDeserialization
        /// creates an empty dictionary.
        /// </summary>
        private Child<NamedObjectDictionary<Marker>, ObjectBase.Update> m_dicMarkers;

        /// <summary>
        /// Owned dictionary of symmetric managers for marker pairs; it is looked up by a marker's
        /// NonSymmetricName when a symmetric marker is destroyed.
        /// </summary>
        private Child<NamedObjectDictionary<SymmetricManager>, ObjectBase.Update> m_dicSymmetricManagers;

        #region 생성자
        /// <summary>
        /// Creates the wrappers but leaves the dictionaries inside them null; Initialize fills
        /// them.
        /// </summary>
        public SwitchableBody()
            : base()
        {
            m_lstLnkConnectable = new List<Link<IConnectable, IXRANEX.Managed.ObjectBase.Update, IXRANEX.Managed.ObjectBase.Destroy, IXRANEX.Managed.ObjectBase.None>>();
            
            m_lnkActiveConnectable = new Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            m_dicMarkers = new Child<NamedObjectDictionary<Marker>, ObjectBase.Update>(this);
            m_dicSymmetricManagers = new Child<NamedObjectDictionary<SymmetricManager>, ObjectBase.Update>(this);
        }

        public SwitchableBody(string strName)
            : base(strName)
        {
            m_lstLnkConnectable = new List<Link<IConnectable, IXRANEX.Managed.ObjectBase.Update, IXRANEX.Managed.ObjectBase.Destroy, IXRANEX.Managed.ObjectBase.None>>();
            m_lnkActiveConnectable = new Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            m_dicMarkers = new Child<NamedObjectDictionary<Marker>, ObjectBase.Update>(this);
            m_dicSymmetricManagers = new Child<NamedObjectDictionary<SymmetricManager>, ObjectBase.Update>(this);
        }
        #endregion

        /// <summary>
        /// Creates empty marker and symmetric-manager dictionaries only when none exist, so
        /// dictionaries that were already assigned are kept.
        /// </summary>
        public override void Initialize(ConvertFactor factor)
        {
            base.Initialize(factor);

            if (Markers == null)
            {
                m_dicMarkers.Object = new NamedObjectDictionary<Marker>(this);
            }
            if (SymmetricManagers == null)
            {
                m_dicSymmetricManagers.Object = new NamedObjectDictionary<SymmetricManager>(this);
            }
        }

        /// <summary>
        /// Repairs state after binary deserialization so that later code can use the link and the
        /// child wrappers without null checks; any exception is only traced.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            try
            {
                base.OnDeserialization(sender);
                // A connectable stored in the plain field is wrapped in a fresh link, and the
                // field is cleared so the link is the single source.
                if (m_activeConnectable != null)
                {
                    m_lnkActiveConnectable = new Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
                    m_lnkActiveConnectable.Object = m_activeConnectable;
                    m_activeConnectable = null;
                }
                // Covers data where the link itself was absent.
                if (m_lnkActiveConnectable == null)
                {
                    m_lnkActiveConnectable = new Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
                }
                // When the wrapper is missing, it is created together with an empty dictionary,
                // because Markers must enumerate without null checks elsewhere.
                if (m_dicMarkers == null)
                {
                    m_dicMarkers = new Child<NamedObjectDictionary<Marker>, ObjectBase.Update>(this);
                    m_dicMarkers.Object = new NamedObjectDictionary<Marker>(this);
                }
                if (m_dicSymmetricManagers == null)
                {
                    m_dicSymmetricManagers = new Child<NamedObjectDictionary<SymmetricManager>, ObjectBase.Update>(this);
                    m_dicSymmetricManagers.Object = new NamedObjectDictionary<SymmetricManager>(this);
                }
            }
            catch (System.Exception excep)
            {
                Trace.WriteLine(excep.ToString());
            }
        }

        /// <summary>
        /// Reacts to notifications from linked objects: automatic destruction of a connector, and
        /// rename, reorder or destroy of an owned marker. It keeps Connectors, Markers,
        /// SymmetricManagers and the document navigator in step. Some branches return early, and
        /// then base.LinkRequestUpdate is not reached.
        /// </summary>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            // Wrapped notifications carry the real event in InnerEventArgument, so the destroy
            // test looks at the inner argument. The other branches still read arg.
            LinkEventArgs chainarg = arg;
            if (arg != null && arg.InnerEventArgument != null)
            {
                chainarg = arg.InnerEventArgument;
            }

            // Connectable Destroy가 되었을 경우 Connectors에서 삭제
            DestroyEventArgs dea = chainarg as DestroyEventArgs;
            // Only DestroyType.Auto removes a connector here; other destroy types fall through to
            // the marker handling below.
            if (dea != null && dea.Type == DestroyType.Auto)
            {
                IConnectable realOb = null;
                // Matches by reference identity against the notifier; each pass builds a new array
                // from the links.
                for (int i = 0; i < Connectors.Length; i++)
                {
                    if (Connectors[i] == objNotifier)
                    {
                        realOb = Connectors[i];
                        break;
                    }
                }
                if (realOb != null)
                {
                    // Compacts the array without the removed item. Example: [A,B,C] with B
                    // removed: A goes to slot 0 and index becomes 1; at B, index-- then ++ leaves
                    // 1; C goes to slot 1, giving [A,C].
                    int index = 0;
                    IConnectable[] newConnector = new IConnectable[Connectors.Length - 1];
                    foreach (IConnectable connc in Connectors)
                    {
                        if (realOb != connc)
                        {
                            newConnector[index] = connc;
                        }
                        else
                        {
                            index--;
                        }
                        index++;
                    }
                    Connectors = newConnector;
                    // Clearing the active connectable goes through the setter, so markers are
                    // re-parented. If no connectors remain, the markers are destroyed, and the
                    // document is told of the change.
                    if (ActiveConnectableObject == realOb)
                        ActiveConnectableObject = null;

                    // Navigator Update
                    INavigatorItem refNav = this;
                    // Refreshes this body's navigator entry with the shortened connector list.
                    string strResult = refNav.GetModelNavigatorInformation();
                    if (strResult != null)
                        Document.raise_OnChildUpdated(this, new DocumentEventArgs(strResult));
                }
            }
            else if (arg.Reason == NotifyReason.NameChanged)
            {
                // Keeps the marker dictionary key in step with the marker's new name, then renames
                // its navigator node if the marker has an owner.
                NameChangedEventArgs e = (NameChangedEventArgs)arg;

                Marker m = objNotifier as Marker;
                if (m != null)
                {
                    this.Markers.ChangeName(e.OldName, m);

                    if (m.Owner != null)
                    {
                        string updateInfo = m.GetModelNavigateorRenameRemoveInfo();
                        (m.Document as Document3D).ChildRename(m, updateInfo);
                    }
                }
            }
            else if (arg.Reason == NotifyReason.ReorderChild)
            {
                try
                {
                    string strResult = null;
                    if (objNotifier is Marker)
                    {
                        Marker m = objNotifier as Marker;
                        strResult = (this as INavigatorItem).GetModelNavigatorInformation();
                        (this.Document as Document3D).ChildAdd(m, strResult);
                    }
                    else if (objNotifier is SymmetricManager)
                    {
                        SymmetricManager sm = objNotifier as SymmetricManager;
                        strResult = (sm as INavigatorItem).GetModelNavigatorInformation();
                        (this.Document as Document3D).ChildAdd(sm, strResult);
                    }
                }
                catch (System.Exception e)
                {
                    // Error details are shown to the user as two dialogs (message, then stack
                    // trace), and the base update is skipped.
                    MessageBox.Show(e.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBox.Show(e.StackTrace, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else if (arg.Reason == NotifyReason.ObjectDestroy)
            {
                // Chooses a cleanup strategy from the symmetric type encoded in the owner's name
                // and in the marker's name; the case where both are symmetric is not handled here.
                if (objNotifier is Marker)
                {
                    Marker m = objNotifier as Marker;

                    string strResult = null;
                    SymmetricManager sm = null;
                    SymmetricType stOwnerType = (m.Owner as INamed).Name.GetSymmetricTypeFromName();
                    SymmetricType stMarkerType = m.Name.GetSymmetricTypeFromName();

                    // Plain case: only this marker leaves the dictionary and the navigator.
                    if (stOwnerType == SymmetricType.NonSymmetric && stMarkerType == SymmetricType.NonSymmetric)
                    {
                        Markers.Remove(m);
                        strResult = m.GetModelNavigateorRenameRemoveInfo();
                        if ((strResult != null && !strResult.Trim().Equals(string.Empty)))
                            (Document as Document3D).ChildRemove(m, strResult);
                    }
                    else if (stOwnerType == SymmetricType.NonSymmetric && stMarkerType != SymmetricType.NonSymmetric)
                    {
                        // The marker is symmetric inside a non-symmetric body: its partner marker
                        // and the manager that pairs them are removed as well.
                        Markers.Remove(m);
                        strResult = m.GetModelNavigateorRenameRemoveInfo();
                        if ((strResult != null && !strResult.Trim().Equals(string.Empty)))
                            (Document as Document3D).ChildRemove(m, strResult);
                        try
                        {
                            // A failed lookup is swallowed, leaving sm null so the method returns
                            // quietly.
                            sm = SymmetricManagers[m.NonSymmetricName];
                        }
                        catch (System.Exception) 
                        { }
                        if (sm == null)
                            return;
                        Marker otherMarker = null;
                        // The partner is taken from the side opposite the manager's SymType; when
                        // it is missing, the method returns before the manager is removed.
                        if (sm.SymType == SymmetricType.Left) otherMarker = sm.Right as Marker;
                        else otherMarker = sm.Left as Marker;
                        if (otherMarker != null)
                        {
                            Markers.Remove(otherMarker);
                            strResult = otherMarker.GetModelNavigateorRenameRemoveInfo();
                            if ((strResult != null && !strResult.Trim().Equals(string.Empty)))
                                (Document as Document3D).ChildRemove(otherMarker, strResult);
                        }
                        else
                            return;
                        if (sm != null)
                        {
                            SymmetricManagers.Remove(sm);
                            strResult = sm.GetModelNavigateorRenameRemoveInfo();
                            if ((strResult != null && !strResult.Trim().Equals(string.Empty)))
                                (Document as Document3D).ChildRemove(sm, strResult);
                        }
                    }
                    else if (stOwnerType != SymmetricType.NonSymmetric && stMarkerType == SymmetricType.NonSymmetric)
                    {
                        // Currently Connectble Object를 삭제하였을 경우
                        try
                        {
                            // The owner body is one half of a symmetric pair, so the same-named
                            // marker on the opposite SwitchableBody is removed and destroyed to
                            // keep both bodies matching.
                            sm = Document.Find((m.Owner as INamed).NonSymmetricName) as SymmetricManager;
                            if (sm == null)
                                return;
                            Markers.Remove(m);
                            strResult = m.GetModelNavigateorRenameRemoveInfo();
                            if ((strResult != null && !strResult.Trim().Equals(string.Empty)))
                                (Document as Document3D).ChildRemove(m, strResult);
                            SwitchableBody sb = null;
                            // A Left owner maps to the manager's Right body and vice versa; any
                            // other type leaves sb null and returns.
                            if (stOwnerType.Equals(SymmetricType.Left))
                            {
                                sb = sm.Right as SwitchableBody;
                            }
                            else if(stOwnerType.Equals(SymmetricType.Right))
                            {
                                sb = sm.Left as SwitchableBody;
                            }
                            if (sb != null)
                            {
                                // Looks the marker up through IContainer.Find, which tries the
                                // document before the body's own dictionaries.
                                Marker sbMarker = (sb as IContainer).Find(m.NonSymmetricName) as Marker;
                                if(sbMarker != null) 
                                {
                                    sb.Markers.Remove(sbMarker);
                                    strResult = sbMarker.GetModelNavigateorRenameRemoveInfo();
                                    if ((strResult != null && !strResult.Trim().Equals(string.Empty)))
                                        (Document as Document3D).ChildRemove(sbMarker, strResult);
                                    // Destroying the partner marker raises its own notification to
                                    // the opposite body.
                                    sbMarker.DestroyObject();
                                }
                                else
                                    return;  
                            }
                            else
                                return;  
                        }
                        catch (System.Exception e)
                        {
                            MessageBox.Show(e.StackTrace);
                        }
                    }
                }
            }
            // Reached after the handled cases above, unless an early return fired.
            base.LinkRequestUpdate(objNotifier, arg);
        }

        /// <summary>
        /// For a destroyed IConnectable, base destruction proceeds only if it is one of this body's
        /// connectors or no active connectable can be obtained; otherwise only the navigator entry
        /// is refreshed.
        /// </summary>
        public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
        {
            if (objNotifier is IConnectable && arg != null && arg.Reason == NotifyReason.ObjectDestroy)
            {
                IConnectable destroyed = null;
                for (int i = 0; i < Connectors.Length; i++)
                {
                    if (Connectors[i] == objNotifier)
                    {
                        destroyed = Connectors[i];
                        break;
                    }
                }
                if (destroyed != null)
                {
                    base.LinkRequestDestroy(objNotifier, arg);
                    return;
                }
                else if (ActiveConnectableObject == null)
                {
                    // Calling the ActiveConnectableObject getter here can lazily select the first
                    // connector as a side effect.
                    base.LinkRequestDestroy(objNotifier, arg);
                    return;
                }

                // Reached for a foreign connectable while an active one exists: only the navigator
                // display is updated.
                INavigatorItem nav_this = this;
                string strResult = nav_this.GetModelNavigatorInformation();
                if (strResult != null)
                    Document.raise_OnChildUpdated(this, new DocumentEventArgs(strResult));
            }
            else
            {
                base.LinkRequestDestroy(objNotifier, arg);
                return;
            }
        }

        /// <summary>
        /// After base fix-up, refreshes the navigator entry and points every marker at the active
        /// connectable.
        /// </summary>
        public override bool FixUp(ObjectBase ob)
        {
            bool result = base.FixUp(ob);
            INavigatorItem nav_this = this;
            if (nav_this != null && Document != null)
            {
                string strResult = nav_this.GetModelNavigatorInformation();
                if (strResult != null)
                    (Document as Document3D).ChildUpdate(this, strResult);
            }
            if (Markers != null)
            {
                foreach (Marker marker in Markers)
                {
                    // Reads the link field directly rather than the property, so no lazy selection
                    // or symmetric propagation happens during fix-up; a null active leaves markers
                    // with a null parent.
                    marker.ParentConnectable = m_lnkActiveConnectable.Object;
                }
            }
            return result;
        }


        #region IMarkerParent 멤버
        /// <summary>
        /// Delegates to the active connectable; this throws when there is no active connectable and
        /// Connectors is empty, as do the other delegating members below.
        /// </summary>
        public MarkerParentType ParentType
        {
            get
            {
                return ActiveConnectableObject.ParentType;
            }
        }

        public MarkerReferenceFrameType ReferenceFrameType
        {
            get
            {
                return ActiveConnectableObject.ReferenceFrameType;
            }
        }
        #endregion

        #region IConnectable 멤버

        /// <summary>
        /// The frame of the body is that of the active connectable.
        /// </summary>
        TMatrix IConnectable.Center
        {
            get { return ActiveConnectableObject.Center; }
        }

        public string ReferenceType
        {
            get { return Resources.SIG_SWTICHABLEBODY; }
        }

        /// <summary>
        /// Unlike ConnectableFullName, this returns an empty string rather than failing when the
        /// active object is not INamed.
        /// </summary>
        public string ConnectableName
        {
            get
            {
                INamed name = ActiveConnectableObject as INamed;
                if (name != null)
                    return name.Name;
                return string.Empty;
            }
        }

        public string ConnectableFullName
        {
            get
            {
                // Uses the active object's own full connectable name first and falls back to its
                // INamed.FullName when that is empty.
                string name = ActiveConnectableObject.ConnectableFullName;
                if (string.IsNullOrEmpty(name))
                {
                    INamed nm = ActiveConnectableObject as INamed;
                    if (nm != null)
                        return nm.FullName;
                    return string.Empty;
                }
                return name;
            }
        }

        public string ConnectablePostfixName
        {
            set { ActiveConnectableObject.ConnectablePostfixName = value; }
        }

        /// <summary>
        /// The setter ignores its value; the position always comes from the active connectable.
        /// </summary>
        public Vector ConnectablePosition
        {
            set { }
        }

        public ObjectBase ConnectableBody
        {
            get { return ActiveConnectableObject.ConnectableBody; }
        }

        public IBody Body
        {
            get { return ConnectableBody as IBody; }
        }
        #endregion IConnectable 멤버 끝

        /// <summary>
        /// Adds two groups under this body's navigator node when children are requested: a "Bodies"
        /// group with one shallow entry per navigable connector, and a "Marker" group with full
        /// entries. Any exception is shown and reported as false.
        /// </summary>
        protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
        {
            try
            {
                if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
                    return false;
                if (bHasChild)
                {
                    // Connector entries are built with bHasChild false, so a connector's own
                    // children are not repeated under this body.
                    XmlElement connectorsBranch = xmlDom.CreateElement("GroupInfo");
                    connectorsBranch.SetAttribute("type", "Bodies");
                    connectorsBranch.SetAttribute("use_name", "type");
                    foreach (IConnectable connector in Connectors)
                    {
                        // Null links and connectables that are not navigator items are left out.
                        if (connector != null && connector is INavigatorItem)
                        {
                            XmlElement connectorBranch = xmlDom.CreateElement("EntityInfo");
                            (connector as INavigatorItem).GetModelNavigatorInformationBase(xmlDom, connectorBranch, false);
                            connectorsBranch.AppendChild(connectorBranch);
                        }
                    }

                    xmlEle.AppendChild(connectorsBranch);

                    XmlElement markerBranch;
                    // The marker group is appended even when empty; each marker entry is added
                    // only when its own builder succeeds.
                    XmlElement markerGroup = xmlDom.CreateElement("GroupInfo");
                    markerGroup.SetAttribute("name", "Marker");
                    markerGroup.SetAttribute("type", typeof(Marker).ToString());
                    markerGroup.SetAttribute("use_name", "name");
                    if (Markers != null && Markers.Count > 0)
                    {
                        foreach (Marker item in Markers)
                        {
                            markerBranch = xmlDom.CreateElement("EntityInfo");
                            if (item.GetModelNavigatorInformationBase(xmlDom, markerBranch, true))
                                markerGroup.AppendChild(markerBranch);
                        }
                    }
                    xmlEle.AppendChild(markerGroup);
                }
                return true;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        /// <summary>
        /// Reference를 갖고 있는 Flexible 목록
        /// </summary>
        [XmlIgnore]
        public IConnectable[] Connectors
        {
            // Builds a new array on every call, so callers that index Connectors in a loop rebuild
            // it each time; an entry is null when its link holds no object.
            get
            {
                IConnectable[] newConnectors = new IConnectable[m_lstLnkConnectable.Count];
                int i = 0;
                foreach (var item in m_lstLnkConnectable)
                {
                    newConnectors[i++] = item.Object;
                }
                return newConnectors;
            }
            set
            {
                // Each existing link is cleared to null before the list is emptied, so replacing
                // the set never leaves old links pointing at objects.
                foreach (var item in m_lstLnkConnectable)
                {
                    item.Object = null;
                }
                m_lstLnkConnectable.Clear();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        m_lstLnkConnectable.Add(new Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this, item));
                    }
                }
            }
        }

        /// <summary>
        /// 저장에 사용
        /// </summary>
        [XmlArray]
        [XmlArrayItem("value", typeof(string))]
        public string[] ConnectableObjectNames
        {
            // Full names in connector order. Unnamed connectors are skipped, so their slots end up
            // as trailing nulls: [A, unnamed, C] gives ["A","C",null].
            get
            {
                string[] names = new string[Connectors.Length];
                int i = 0;
                foreach (var item in Connectors)
                {
                    INamed named = item as INamed;
                    if (named != null)
                        names[i++] = named.FullName;
                }
                return names;
            }
            set
            {
                // Names can only be resolved through a document, so assignment before the body is
                // in one does nothing.
                if (Document == null)
                    return;
                foreach (var item in m_lstLnkConnectable)
                {
                    item.Object = null;
                }
                m_lstLnkConnectable.Clear();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        Document doc = Document;
                        ObjectBase ob = doc.Find(item);
                        IConnectable connectable = ob as IConnectable;
                        // Each name is resolved through Document.Find; a name that does not
                        // resolve still adds a link, which holds null.
                        this.AddConnectableObject(connectable);
                    }
                }
            }
        }

        /// <summary>
        /// Appends without a duplicate check, so the same connectable can be listed twice.
        /// </summary>
        public void AddConnectableObject(IConnectable ic)
        {
            m_lstLnkConnectable.Add(new Link<IConnectable, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this, ic));
        }

        /// <summary>
        /// Removes only the first link that holds ic and reports whether one was found.
        /// </summary>
        public bool RemoveConnectableObject(IConnectable ic)
        {
            foreach (var item in m_lstLnkConnectable)
            {
                if (item.Object == ic)
                {
                    // Returning right after Remove keeps the foreach from continuing over the
                    // changed list.
                    m_lstLnkConnectable.Remove(item);
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// SwitchableBody에 있는 Markers를 현재 연결체의 MarkerList에 옮김
        /// </summary>
        /// <param name="connectableObject"></param>
        private void ChangeParentOfMarker(IConnectable connectableObject)
        {
            // Re-parents markers to the new connectable. With a null connectable and no connectors
            // left, it destroys every marker. With a null connectable while connectors remain, it
            // changes nothing.
            if (m_dicMarkers.Object != null)
            {
                if (connectableObject != null)
                {
                    foreach (Marker marker in m_dicMarkers.Object)
                    {
                        marker.ParentConnectable = connectableObject;
                    }
                }
                else if (m_lstLnkConnectable.Count == 0)
                {
                    // Markers are copied out first, because destroying one can change the
                    // dictionary being enumerated.
                    Marker[] markers = new Marker[m_dicMarkers.Object.Count];
                    int c = 0;
                    foreach (Marker marker in m_dicMarkers.Object)
                    {
                        markers[c++] = marker;
                    }
                    for (int i = 0; i < c; i++)
                    {
                        markers[i].DestroyObject();
                    }
                    // Clear runs after the destroys, so the dictionary ends up empty whatever the
                    // destroy notifications did.
                    m_dicMarkers.Object.Clear();
                }
            }
        }

        /// <summary>
        /// 전체 Document에서 대칭쌍을 찾아 일치시킴
        /// </summary>
        /// <param name="connectableObject"></param>
        private void ApplySymmetricObject(IConnectable connectableObject)
        {
            // Mirrors the active connectable onto the symmetric partner body: it finds the manager
            // named after this body, the opposite body, and the opposite of the chosen
            // connectable. Errors are only traced.
            try
            {
                // The manager is looked up by this body's non-symmetric name; a body with no such
                // manager is left alone.
                string nonSymName = this.Name.GetNonSymmetricName();
                Document3D doc = base.Document as Document3D;
                // Falls back to the connectable's document when this body has none yet.
                if (doc == null) doc = (connectableObject as ObjectBase).Document as Document3D;
                SymmetricManager sym = doc.Find(nonSymName) as SymmetricManager;
                if (sym != null)
                {
                    if (!sym.NonSymmetric)
                    {
                        ObjectBase refOpositeObject = null;
                        if (sym.Left == this)
                        {
                            refOpositeObject = sym.Right;
                        }
                        else if (sym.Right == this)
                        {
                            refOpositeObject = sym.Left;
                        }

                        // A null connectable is not mirrored, so clearing the active object here
                        // leaves the partner as it is.
                        if (connectableObject == null)
                            return;

                        string connNonSymName = connectableObject.ConnectableFullName.GetNonSymmetricName();

                        ObjectBase destOpposite = null;
                        ObjectBase st = doc.Find(connNonSymName);
                        // If the connectable's pair name resolves to a Reference, the pairing
                        // lives on its prototype manager, and the opposite object is found by the
                        // opposite symmetric name.
                        if (st is IXRANEX.Managed.Reference)
                        {
                            st = (st as IXRANEX.Managed.Reference).Prototype;
                            SymmetricManager symMan = st as SymmetricManager;
                            if(symMan == null) return;
                            if (symMan.Left == (connectableObject as Reference).Prototype)
                                destOpposite = doc.Find(connectableObject.ConnectableFullName.MakeOppositeSymmetricName());
                            else if (symMan.Right == (connectableObject as Reference).Prototype)
                                destOpposite = doc.Find(connectableObject.ConnectableFullName.MakeOppositeSymmetricName());
                        }
                        else
                        {
                            // Non-reference case: the opposite is whichever side of the manager
                            // the connectable is not.
                            SymmetricManager symMan = st as SymmetricManager;
                            if (symMan == null) return;
                            if (symMan.Left == connectableObject) destOpposite = symMan.Right;
                            else if (symMan.Right == connectableObject) destOpposite = symMan.Left;
                        }
                        // Setting the partner's property runs the partner's ApplySymmetricObject
                        // back toward this body. That call stops because the setter's inequality
                        // check finds the value already set.
                        if (refOpositeObject != null && refOpositeObject is SwitchableBody)
                        {
                            (refOpositeObject as SwitchableBody).ActiveConnectableObject = destOpposite as IConnectable;
                            doc.raise_OnChildUpdatedAll(null, new DocumentEventArgs(null));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Trace.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Gets the chosen connectable. When none is chosen and connectors exist, the first one is
        /// selected and the markers are re-parented to it.
        /// </summary>
        [XmlIgnore]
        public IConnectable ActiveConnectableObject
        {
            get
            {
                // Lazy selection does not call ApplySymmetricObject or raise document events.
                if (m_lnkActiveConnectable.Object == null)
                {
                    if (m_lstLnkConnectable.Count != 0)
                    {
                        m_lnkActiveConnectable.Object = m_lstLnkConnectable[0].Object;
                        ChangeParentOfMarker(m_lstLnkConnectable[0].Object);
                    }
                }
                return m_lnkActiveConnectable.Object;
            }
            set
            {
                // The inequality check skips redundant work and ends the mutual updates between
                // symmetric partner bodies.
                if (m_lnkActiveConnectable.Object != value)
                {
                    m_lnkActiveConnectable.Object = value;
                    ChangeParentOfMarker(value);
                    ApplySymmetricObject(value);
                    // Requires the body to be in a document; Document is dereferenced without a
                    // check.
                    this.Document.raise_OnChildUpdatedAll(this, new DocumentEventArgs(null));
                }
            }
        }

        /// <summary>
        /// The getter gives the active connectable's full name, or an empty string when there is
        /// none or it is not INamed.
        /// </summary>
        public string ActiveConnectableObjectName
        {
            get
            {
                if (ActiveConnectableObject != null)
                {
                    INamed n = ActiveConnectableObject as INamed;
                    if (n != null)
                        return n.FullName;
                }
                return string.Empty;
            }
            set
            {
                // Selects by full name without raising the document-wide update that the
                // ActiveConnectableObject setter raises; an unmatched name changes nothing.
                foreach (var item in Connectors)
                {
                    INamed n = item as INamed;
                    if (n != null && value == n.FullName)
                    {
                        m_lnkActiveConnectable.Object = item;
                        ChangeParentOfMarker(item);
                        ApplySymmetricObject(item);
                    }
                }
            }
        }

        /// <summary>
        /// Marker에 대한 Dictionary
        /// </summary>
        public NamedObjectDictionary<Marker> Markers
        {
            get
            {
                return (NamedObjectDictionary<Marker>)m_dicMarkers;
            }
            set
            {
                m_dicMarkers.Object = value;
            }
        }

        /// <summary>
        /// SymmetricManager에 대한 Dictionary
        /// </summary>
        public NamedObjectDictionary<SymmetricManager> SymmetricManagers
        {
            get
            {
                return (NamedObjectDictionary<SymmetricManager>)m_dicSymmetricManagers;
            }
            set
            {
                m_dicSymmetricManagers.Object = value;
            }
        }

        #region IInterface 멤버

        /// <summary>
        /// Interface state belongs to the active connectable; reading gives false, and writing does
        /// nothing, when the active object is not an IInterface.
        /// </summary>
        bool IInterface.IsInterface
        {
            get
            {
                IInterface interf = ActiveConnectableObject as IInterface;
                if (interf != null)
                    return IXRANEX.Managed.IInterfaceImpl.IsInterface(interf);
                return false;
            }
            set
            {
                IInterface interf = ActiveConnectableObject as IInterface;
                if (interf != null)
                {
                    IXRANEX.Managed.IInterfaceImpl.SetInterface(interf, value);
                }
            }
        }

        void IInterface.BindInterface(TMatrix matFrom, TMatrix matTo, IInterface itf)
        {
            IInterface interf = ActiveConnectableObject as IInterface;
            if (interf != null)
            {
                interf.BindInterface(matFrom, matTo, itf);
            }
        }
        #endregion

        #region IEntityRelation 멤버

        /// <summary>
        /// Child listing is taken entirely from the active connectable, not from this body's
        /// markers.
        /// </summary>
        IEnumerable<ObjectBase> IEntityRelation.GetChildList()
        {
            return ActiveConnectableObject.GetChildList();
        }

        #endregion

        #region ITemplateObject 멤버

        /// <summary>
        /// Template에서 읽어 들입니다.
        /// </summary>
        /// <param name="reader"></param>
        void ITemplateObject.ReadTemplate(XmlReader reader)
        {
            // Reads the "active" attribute and the Body names from a SwitchableBody element, then
            // applies the active name only if those names match the body's current connectors.
            string strActive = string.Empty;
            string[] strBodies = null;
            reader.MoveToContent();

            XmlReader subReader = reader.ReadSubtree();
            try
            {
                // The subtree reader confines parsing to this element, and closing it in finally
                // moves the outer reader past it.
                subReader.ReadToDescendant("SwitchableBody");
                if (subReader.MoveToAttribute("active"))
                {
                    subReader.ReadAttributeValue();
                    strActive = subReader.Value;
                    subReader.MoveToElement();
                }
                // Collects every sibling Body element's text in order; a template written without
                // an active name has none, giving an empty list.
                bool bBody = subReader.ReadToDescendant("Body");
                List<string> oblist = new List<string>();
                while (bBody)
                {
                    string strGetBodyName = string.Empty;
                    try
                    {
                        strGetBodyName = subReader.ReadElementContentAsString();
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }
                    oblist.Add(strGetBodyName);
                    bBody = subReader.ReadToNextSibling("Body");
                }
                strBodies = new string[oblist.Count];
                int iCnt = 0;
                foreach (var item in oblist)
                {
                    strBodies[iCnt++] = item;
                }
            }
            finally
            {
                subReader.Close();
                // Skips whitespace left after the subtree so the caller's reader is on content.
                if (reader.NodeType == XmlNodeType.Whitespace)
                    reader.MoveToContent();
            }

            // Compares by sorted concatenation, so order does not matter: current [B,A] and
            // template [A,B] both give "AB" and match.
            bool rollback = false;
            string[] strOriginConnList = this.ConnectableObjectNames;
            SortedSet<string> ssOriginNames = new SortedSet<string>();
            SortedSet<string> ssTemplateNames = new SortedSet<string>();
            // A different count is treated as a mismatch without comparing names.
            if (strOriginConnList.Length != strBodies.Length)
                rollback = true;
            else
            {
                string BeforeB = string.Empty;
                string AfterB = string.Empty;

                foreach (var item in strOriginConnList)
                {
                    ssOriginNames.Add(item);
                }

                foreach (var item in strBodies)
                {
                    ssTemplateNames.Add(item);
                }

                foreach (var item in ssOriginNames)
                {
                    BeforeB += item;
                }

                foreach (var item in ssTemplateNames)
                {
                    AfterB += item;
                }

                if (!BeforeB.Equals(AfterB))
                    rollback = true;
            }
            if (!rollback)
            {
                this.ActiveConnectableObjectName = strActive;
            }
            else
            {
                // On mismatch, the active name is not applied; instead an AddMessage operation is
                // built by reflection from the VMOpCore assembly and run, to report the problem
                // for this body.
                Type[] types = new Type[1] { typeof(string) };
                object[] paras = new object[1] { string.Format(Resource.GetText("ID_MSG_SwitchableActiveBodyProblem"), Name) };
                ConstructorInfo conInfo = Type.GetType("IXRANEX.Managed.DAFUL.Operation.AddMessage, VMOpCore").GetConstructor(types);
                OperationBase ob = conInfo.Invoke(paras) as OperationBase;
                OperationBase.StartSessionAndWait(ob);
            }

        }

        /// <summary>
        /// 현재의 Physical Entity의 설정상황을 Template에 기록합니다.
        /// </summary>
        /// <param name="writer"></param>
        void ITemplateObject.WriteTemplate(XmlWriter writer)
        {
            // Body names are written only when an active name exists, so a body with no active
            // connectable writes an empty element.
            writer.WriteStartElement("SwitchableBody");
            if (!string.IsNullOrEmpty(this.ActiveConnectableObjectName))
            {
                writer.WriteAttributeString("active", this.ActiveConnectableObjectName);
                foreach (string strConn in this.ConnectableObjectNames)
                {
                    writer.WriteElementString("Body", strConn);
                }
            }
            writer.WriteEndElement();
        }

        bool ITemplateObject.IsReadAndWrite()
        {
            return true;
        }

        bool ITemplateObject.SkipToUpdateSymmetric()
        {
            return false;
        }
        void ITemplateObject.BeforeReadTemplate()
        {
        }
        void ITemplateObject.AfterReadTemplate()
        {
        }
        #endregion

        #region IContainer 멤버
        [XmlIgnore]
        bool IReferencable.Referencable
        {
            get { return true; }
        }

        [XmlIgnore]
        bool IReferencable.Visible
        {
            get { return false; }
        }

        /// <summary>
        /// Resolution order is document first, then this body's markers, then its symmetric
        /// managers. A null or empty name throws.
        /// </summary>
        ObjectBase IContainer.Find(string strName)
        {
            if (!string.IsNullOrEmpty(strName))
            {
                ObjectBase fo = Document.Find(strName);
                if (fo != null)
                    return fo;
                // The marker lookup runs twice on a hit: once to test, once to return.
                if (this.Markers != null && Markers.Find(strName) != null)
                    return Markers.Find(strName);
                if (this.SymmetricManagers != null)
                    return SymmetricManagers.Find(strName);
                return null;
            }
            else
                throw new ArgumentNullException();
        }

        /// <summary>
        /// Same order as Find, but it starts from the document's local lookup.
        /// </summary>
        ObjectBase IContainer.FindLocal(string strName)
        {
            if (!string.IsNullOrEmpty(strName))
            {
                ObjectBase fo = Document.FindLocal(strName);
                if (fo != null)
                    return fo;
                if (this.Markers != null && Markers.Find(strName) != null)
                    return Markers.Find(strName);
                if (this.SymmetricManagers != null)
                    return SymmetricManagers.Find(strName);
                return null;
            }
            else
                throw new ArgumentNullException();
        }

        string IContainer.GetNewEntityName(string strPrefix)
        {
            return ContainerImpl.GetNewEntityName(this, strPrefix);
        }

        string IContainer.GetNewEntityName(string strPrefix, bool bUseUnderLine, int nNumFigure)
        {
            return ContainerImpl.GetNewEntityName(this, strPrefix, bUseUnderLine, nNumFigure);
        }

        string IContainer.GetNewEntityName(string strPrefix, bool bUseUnderLine, int nNumFigure, int nStartIndex)
        {
            return ContainerImpl.GetNewEntityName(this, strPrefix, bUseUnderLine, nNumFigure, nStartIndex);
        }

        /// <summary>
        /// This container has no unnamed objects, so every call throws, with ArgumentNullException
        /// for null and ArgumentException otherwise.
        /// </summary>
        string IContainer.GetUnnamedObjectName(object obUnnamed)
        {
            if (obUnnamed == null)
            {
                throw new ArgumentNullException();
            }
            throw new ArgumentException(Resource.GetText("ID_MSG_InvalidUnnamedObject") + obUnnamed.ToString());
        }

        /// <summary>
        /// Instantiation from a reference is not supported for this type.
        /// </summary>
        void IReferencable.Instantiate(Reference reference, Canvas canvas)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds the body's own reference first and then one reference per marker, in dictionary
        /// enumeration order.
        /// </summary>
        void IReferencable.MakeReference(System.Collections.Generic.LinkedList<Reference> lstRef)
        {
            lstRef.AddLast(new ReferenceConnectable(this));
            foreach (Marker item in this.Markers)
            {
                lstRef.AddLast(new ReferenceMarker(item));
            }
        }

        #endregion
    }
}
