/*
 * Defines the property object attached to a body: an abstract base that owns a center marker, a
 * named dictionary of markers, a named dictionary of symmetric managers and an initial-velocity
 * record, plus a concrete subclass that adds a mass and six inertia entries. The constructors only
 * create the Child wrappers; Initialize fills any empty slot, and deserialization repairs wrappers
 * or links absent from the stored data. Link notifications from children flow into
 * LinkRequestUpdate, which keeps marker names unique, re-keys the marker dictionary and mirrors
 * adds, renames and removals into the Document3D navigator tree. When a marker is destroyed, its
 * symmetric counterpart and the manager pairing them are removed as well. The nested
 * InitialVelocity moves its Obsolete-marked Marker links into IMarker links during
 * deserialization.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Globalization;
using IXRANEX.Managed.UndoManager;
using IXRANEX.Managed.SchemaBinding;

namespace IXRANEX.Managed.DAFUL
{
    #region ****************************************************** Property ******************************************************

    #region BodyPropertyBase

    /// <summary>
    /// Abstract base for body properties; subclasses supply the numeric mass and inertia, and this
    /// class manages the markers, symmetric managers, center marker and initial velocity.
    /// </summary>
    [Serializable]
    public abstract class BodyPropertyBase : Property
    {
        /// <summary>
        /// Only the Child wrappers are created here, with this as their parent; the held objects
        /// stay null until Initialize or deserialization fills them, so CenterMarker and Markers
        /// must not be dereferenced before then.
        /// </summary>
        public BodyPropertyBase()
        {
            m_dicMarkers = new Child<Collections.NamedObjectDictionary<Marker>, ObjectBase.Update>(this);
            m_dicSymmetricManagers = new Child<Collections.NamedObjectDictionary<SymmetricManager>, ObjectBase.Update>(this);
            m_initialVel = new Child<InitialVelocity, ObjectBase.None>(this);
            childCenterMarker = new Child<CenterMarker, ObjectBase.None>(this);
        }

        /// <summary>
        /// Base initialization runs first. Each slot is filled only while null, so a second call
        /// keeps existing markers and managers, but CenterMarker.Initialize runs on every call with
        /// the given factor.
        /// </summary>
        public override void Initialize(IXRANEX.Managed.Unit.ConvertFactor factor)
        {
            base.Initialize(factor);

            // The dictionaries receive this as their owner. InitialVelocity comes from its
            // parameterless constructor, so its components start as the string "0.0" and it is
            // given no owner.
            if(Markers == null) m_dicMarkers.Object = new IXRANEX.Managed.Collections.NamedObjectDictionary<Marker>(this);
            if(InitVel == null) m_initialVel.Object = new InitialVelocity();
            if(CenterMarker == null) childCenterMarker.Object = new CenterMarker();
            if(SymmetricManagers == null)
                m_dicSymmetricManagers.Object = new Collections.NamedObjectDictionary<SymmetricManager>(this);

            // Safe to dereference here because the center marker was created just above if it was
            // missing.
            CenterMarker.Initialize(factor);
        }

        #region member variables

        /// <summary>
        /// Wrapper whose held object the CenterMarker property exposes by an explicit conversion
        /// from the Child.
        /// </summary>
        private Child<CenterMarker, ObjectBase.None> childCenterMarker;

        private Child<Collections.NamedObjectDictionary<Marker>, ObjectBase.Update> m_dicMarkers;
        private Child<Collections.NamedObjectDictionary<SymmetricManager>, ObjectBase.Update> m_dicSymmetricManagers;
        private Child<InitialVelocity, ObjectBase.None> m_initialVel;
        
        #endregion //member variables

        #region member properties

        /// <summary>
        /// Numeric mass used by consumers; BodyProperty reads it from its Mass variable.
        /// </summary>
        public abstract double MassValue { get; }
        /// <summary>
        /// Six inertia values; BodyProperty returns them as a fresh array in storage order.
        /// </summary>
        public abstract double[] MomentOfInertiaValue { get; }
        /// <summary>
        /// The getter converts from the Child wrapper and yields null before Initialize; the setter
        /// replaces the held center marker.
        /// </summary>
        public CenterMarker CenterMarker
        {
            get { return ((CenterMarker)childCenterMarker); }
            set { childCenterMarker.Object = value; }
        }
        public Collections.NamedObjectDictionary<Marker> Markers
        {
            get { return (Collections.NamedObjectDictionary<Marker>)m_dicMarkers; }
            set { m_dicMarkers.Object = value; }
        }

        public Collections.NamedObjectDictionary<SymmetricManager> SymmetricManagers
        {
            get { return (Collections.NamedObjectDictionary<SymmetricManager>)m_dicSymmetricManagers; }
            set { m_dicSymmetricManagers.Object = value; }
        }
        public InitialVelocity InitVel
        {
            get { return m_initialVel; }
            set { m_initialVel.Object = value; }
        }

        //! criterion for grid option
        public override bool IsExternable
        {
            // Returns false for every body property, whatever its state.
            get { return false; }
        }

        #endregion //member properties

        #region initial velocity
        /// <summary>
        /// Link container for a body's initial translational and rotational velocity, four use
        /// flags and two optional reference markers.
        /// </summary>
        [Serializable]
        public class InitialVelocity : LinkContainer
        {
            #region member variable
            /// <summary>
            /// All four flags start false in both constructors and are serialized as XML attributes
            /// through the properties below.
            /// </summary>
            private bool m_bIsUseTraVel;
            private bool m_bIsUseRotVel;
            private bool m_bIsUseTraRM;
            private bool m_bIsUseRotRM;
            
            /// <summary>
            /// Each component is a Child wrapper whose Variable the matching property exposes; both
            /// constructors create and fill all six.
            /// </summary>
            private Child<Variable, LinkContainer.Update> m_traX;
            private Child<Variable, LinkContainer.Update> m_traY;
            private Child<Variable, LinkContainer.Update> m_traZ;
            private Child<Variable, LinkContainer.Update> m_rotX;
            private Child<Variable, LinkContainer.Update> m_rotY;
            private Child<Variable, LinkContainer.Update> m_rotZ;

            /// <summary>
            /// Neither constructor creates the Marker-typed links; they are filled only by
            /// deserialization through the Obsolete properties, and OnDeserialization moves their
            /// marker into the IMarker link and sets them back to null.
            /// </summary>
            private Link<Marker, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> lnkTraRM;
            private Link<IMarker, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> m_lnkTraRM;

            private Link<Marker, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> lnkRotRM;
            private Link<IMarker, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> m_lnkRotRM;
            #endregion //member variable

            #region member properties
            #region Is Use...
            /// <summary>
            /// The setter calls SetModified before storing, and only when the value actually
            /// changes, so assigning the current value leaves the modified state untouched; the
            /// other three flags follow the same rule.
            /// </summary>
            [XmlAttribute(AttributeName = "is_use_tra_vel")]
            public bool IsUseTraVelocity
            {
                get { return m_bIsUseTraVel; }
                set
                {
                    if(m_bIsUseTraVel != value)
                    {
                        SetModified();
                        m_bIsUseTraVel = value;
                    }
                }
            }

            [XmlAttribute(AttributeName = "is_use_rot_vel")]
            public bool IsUseRotVelocity
            {
                get { return m_bIsUseRotVel; }
                set
                {
                    if(m_bIsUseRotVel != value)
                    {
                        SetModified();
                        m_bIsUseRotVel = value;
                    }
                }
            }

            [XmlAttribute(AttributeName = "is_use_tra_rm")]
            public bool IsUseTraRM
            {
                get { return m_bIsUseTraRM; }
                set
                {
                    if(m_bIsUseTraRM != value)
                    {
                        SetModified();
                        m_bIsUseTraRM = value;
                    }
                }
            }

            [XmlAttribute(AttributeName = "is_use_rot_rm")]
            public bool IsUseRotRM
            {
                get { return m_bIsUseRotRM; }
                set
                {
                    if(m_bIsUseRotRM != value)
                    {
                        SetModified();
                        m_bIsUseRotRM = value;
                    }
                }
            }
            #endregion //Is Use...

            #region VEL
            /// <summary>
            /// The getter converts from the Child wrapper; the setter swaps in a new Variable under
            /// the same wrapper. TraY to RotZ work the same way.
            /// </summary>
            public Variable TraX
            {
                get { return m_traX; }
                set { m_traX.Object = value; }
            }

            public Variable TraY
            {
                get { return m_traY; }
                set { m_traY.Object = value; }
            }

            public Variable TraZ
            {
                get { return m_traZ; }
                set { m_traZ.Object = value; }
            }

            public Variable RotX
            {
                get { return m_rotX; }
                set { m_rotX.Object = value; }
            }

            public Variable RotY
            {
                get { return m_rotY; }
                set { m_rotY.Object = value; }
            }

            public Variable RotZ
            {
                get { return m_rotZ; }
                set { m_rotZ.Object = value; }
            }
            #endregion //VEL

            #region RM
            /// <summary>
            /// Reads and writes the Marker-typed link, which exists only after deserialization has
            /// loaded it.
            /// </summary>
            [Obsolete]
            public Marker TraReferenceMarker
            {
                get { return lnkTraRM.Object; }
                set { lnkTraRM.Object = value; }
            }

            /// <summary>
            /// XML-facing form of the translational reference, written as the TraReferenceMarker
            /// element. The setter copies only value.Object into the existing link, so the link
            /// keeps this container; value must therefore be non-null.
            /// </summary>
            [XmlElement("TraReferenceMarker", typeof(Linker<IMarker>))]
            public Linker<IMarker> _TranslationalReferenceMarker
            {
                get { return m_lnkTraRM; }
                set { m_lnkTraRM.Object = value.Object; }
            }

            /// <summary>
            /// XmlIgnore keeps the marker from being serialized twice, since it is already written
            /// through the Linker property above.
            /// </summary>
            [XmlIgnore]
            public IMarker TranslationalReferenceMarker
            {
                get { return m_lnkTraRM.Object; }
                set { m_lnkTraRM.Object = value; }
            }
               
            [Obsolete]
            public Marker RotReferenceMarker
            {
                get { return lnkRotRM.Object; }
                set { lnkRotRM.Object = value; }
            }

            /// <summary>
            /// Same pattern as the translational reference, written as the RotReferenceMarker
            /// element.
            /// </summary>
            [XmlElement("RotReferenceMarker", typeof(Linker<IMarker>))]
            public Linker<IMarker> _RotationnalReferenceMarker
            {
                get { return m_lnkRotRM; }
                set { m_lnkRotRM.Object = value.Object; }
            }
            [XmlIgnore]
            public IMarker RotationnalReferenceMarker
            {
                get { return m_lnkRotRM.Object; }
                set { m_lnkRotRM.Object = value; }
            }
            #endregion //RM
            #endregion //member properties

            #region constructor, destructor, initializer
            /// <summary>
            /// Links are created first with this as their container. Here the components are built
            /// from the string "0.0", while the owner-taking constructor uses the double 0.0.
            /// </summary>
            public InitialVelocity()
            {
                m_lnkTraRM = new Link<IMarker, Update, Destroy, None>(this);
                m_lnkRotRM = new Link<IMarker, Update, Destroy, None>(this);

                m_bIsUseTraRM = false;
                m_bIsUseRotRM = false;
                m_bIsUseTraVel = false;
                m_bIsUseRotVel = false;

                m_traX = new Child<Variable, LinkContainer.Update>(this);
                m_traX.Object = new Variable("0.0");
                m_traY = new Child<Variable, LinkContainer.Update>(this);
                m_traY.Object = new Variable("0.0");
                m_traZ = new Child<Variable, LinkContainer.Update>(this);
                m_traZ.Object = new Variable("0.0");
                m_rotX = new Child<Variable, LinkContainer.Update>(this);
                m_rotX.Object = new Variable("0.0");
                m_rotY = new Child<Variable, LinkContainer.Update>(this);
                m_rotY.Object = new Variable("0.0");
                m_rotZ = new Child<Variable, LinkContainer.Update>(this);
                m_rotZ.Object = new Variable("0.0");
            }

            /// <summary>
            /// Same set-up as the parameterless constructor, but the owner is passed to
            /// LinkContainer so destroy requests can be forwarded to it.
            /// </summary>
            public InitialVelocity(BodyPropertyBase owner)
                : base(owner)
            {
                m_lnkTraRM = new Link<IMarker, Update, Destroy, None>(this);
                m_lnkRotRM = new Link<IMarker, Update, Destroy, None>(this);

                m_bIsUseTraRM = false;
                m_bIsUseRotRM = false;
                m_bIsUseTraVel = false;
                m_bIsUseRotVel = false;

                m_traX = new Child<Variable, LinkContainer.Update>(this);
                m_traX.Object = new Variable(0.0);
                m_traY = new Child<Variable, LinkContainer.Update>(this);
                m_traY.Object = new Variable(0.0);
                m_traZ = new Child<Variable, LinkContainer.Update>(this);
                m_traZ.Object = new Variable(0.0);
                m_rotX = new Child<Variable, LinkContainer.Update>(this);
                m_rotX.Object = new Variable(0.0);
                m_rotY = new Child<Variable, LinkContainer.Update>(this);
                m_rotY.Object = new Variable(0.0);
                m_rotZ = new Child<Variable, LinkContainer.Update>(this);
                m_rotZ.Object = new Variable(0.0);
            }
            #endregion //constructor, destructor, initializer

            #region methods
            /// <summary>
            /// When a referenced marker reports a LocalReferenceDestroyed event, the matching
            /// reference is cleared. The checks are exclusive, so if the same marker were used for
            /// both references only the translational one is cleared. The base handler runs in
            /// every case.
            /// </summary>
            public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
            {
                DestroyEventArgs destroyed = arg as DestroyEventArgs;

                if((destroyed != null) && (DestroyType.LocalReferenceDestroyed == destroyed.Type))
                {
                    if(objNotifier == TranslationalReferenceMarker)
                    {
                        TranslationalReferenceMarker = null;
                    }
                    else if(objNotifier == RotationnalReferenceMarker)
                    {
                        RotationnalReferenceMarker = null;
                    }
                }
                base.LinkRequestUpdate(objNotifier, arg);
            }

            /// <summary>
            /// Destroy requests are passed up to the owner, but not when the owner is the notifier,
            /// so a destroy coming from the owner is not sent back to it. Non-destroy arguments are
            /// ignored, and the base handler is not called.
            /// </summary>
            public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
            {
                DestroyEventArgs destroyed = arg as DestroyEventArgs;
                if((Owner != null) && (objNotifier != Owner) && (destroyed != null))
                {
                    Owner.LinkRequestDestroy(this, arg);
                }
            }

            /// <summary>
            /// Exceptions are traced and swallowed, so a failure leaves later steps undone without
            /// stopping the load of the surrounding model.
            /// </summary>
            protected override void OnDeserialization(object sender)
            {
                try
                {
                    base.OnDeserialization(sender);

                    // When the Obsolete link was loaded, a new IMarker link is built around its
                    // marker, replacing any m_lnkTraRM that was read, and the old link is
                    // released. Otherwise an empty link is created only if none exists.
                    if(lnkTraRM != null)
                    {
                        m_lnkTraRM = new Link<IMarker, Update, Destroy, None>(this, lnkTraRM.Object);
                        lnkTraRM = null;
                    }
                    else if((lnkTraRM == null) && (m_lnkTraRM == null))
                    {
                        m_lnkTraRM = new Link<IMarker, Update, Destroy, None>(this);
                    }

                    // Same migration for the rotational reference marker.
                    if(lnkRotRM != null)
                    {
                        m_lnkRotRM = new Link<IMarker, Update, Destroy, None>(this, lnkRotRM.Object);
                        lnkRotRM = null;
                    }
                    else if((lnkRotRM == null) && (m_lnkRotRM == null))
                    {
                        m_lnkRotRM = new Link<IMarker, Update, Destroy, None>(this);
                    }

                }
                catch(System.Exception e)
                {
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                }
            }
            #endregion //methods
        }
        #endregion //initial velocity

        #region methods

        /// <summary>
        /// Lookup order is base, then center marker, then Markers, then SymmetricManagers. When
        /// SymmetricManagers exists, its Find result is returned even if it is null, so the final
        /// base call is reached only when that dictionary is null.
        /// </summary>
        public override ObjectBase FindLocal(string strName)
        {
            ObjectBase obj = base.FindLocal(strName);
            if(obj != null) return obj;

            // The center marker is checked by name separately because it is not held in Markers;
            // this requires CenterMarker to be non-null.
            if(CenterMarker.Name == strName) return this.CenterMarker;

            ObjectBase oTemp = null;
            if(Markers != null) oTemp = Markers.Find(strName);

            if(oTemp != null) return oTemp;

            if(SymmetricManagers != null) return SymmetricManagers.Find(strName);

            return base.FindLocal(strName);
        }

        /// <summary>
        /// The base runs first, then the event is handled by reason: NameChanged, AddChild or
        /// DestroyChild.
        /// </summary>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);

            #region CaseOf 'NotifyReason.NameChanged'
            if(arg.Reason == NotifyReason.NameChanged)
            {
                // The cast assumes a NameChanged reason always comes with NameChangedEventArgs;
                // any other argument type throws InvalidCastException.
                NameChangedEventArgs narg = (NameChangedEventArgs)arg;

                Marker marker = objNotifier as Marker;
                if(marker != null)
                {
                    // Find resolves the new name through FindLocal. If another object already
                    // holds it, that object is returned and the rename is rejected with a
                    // localized exception; the marker's name itself is not changed back here.
                    if(Find(marker.Name) != objNotifier)
                    {
                        throw new System.Exception(Utility.Resource.GetText("ID_MSG_AlreadyExistMarkerNameCore"));
                    }

                    // The center marker is not a dictionary entry, so only other markers are
                    // re-keyed from the old name to the new one.
                    if(objNotifier != CenterMarker)
                    {
                        Markers.ChangeName(narg.OldName, marker);

                        if(marker.ParentConnectable != null)
                        {
                            // The navigator tree is renamed only for markers attached to a
                            // ParentConnectable inside a document, which is assumed to be a
                            // Document3D.
                            string strName = marker.GetModelNavigateorRenameRemoveInfo();

                            if(marker.Document != null)
                            {
                                (marker.Document as Document3D).ChildRename(marker, strName);
                                return;
                            }
                        }
                    }
                }
                #endregion //CaseOf 'NotifyReason.NameChanged'
            }
            #region CaseOf 'NotifyReason.AddChild'
            else if(arg.Reason == NotifyReason.AddChild)
            {
                // Any failure in navigator registration is shown to the user as two error boxes,
                // first the message and then the stack trace, and is not rethrown.
                try
                {
                    string strInfo = null;
                    if(objNotifier is Marker)
                    {
                        Marker marker = objNotifier as Marker;

                        // A marker is placed under the owner's navigator node, so Owner must
                        // implement INavigatorItem; otherwise the cast throws into the catch
                        // below.
                        strInfo = ((INavigatorItem)this.Owner).GetModelNavigatorInformation();
                        if(Document != null) ((Document3D)Document).ChildAdd(marker, strInfo);

                    }
                    else if(objNotifier is SymmetricManager)
                    {
                        SymmetricManager symMgr = objNotifier as SymmetricManager;

                        // A symmetric manager is placed using its own navigator information rather
                        // than the owner's.
                        strInfo = ((INavigatorItem)symMgr).GetModelNavigatorInformation();
                        if(Document != null) ((Document3D)Document).ChildAdd(symMgr, strInfo);
                    }
                }
                catch(System.Exception e)
                {
                    MessageBox.Show(e.Message, IXRANEX.Managed.Utility.Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageBox.Show(e.StackTrace, IXRANEX.Managed.Utility.Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                #endregion //CaseOf 'NotifyReason.AddChild'
            }
            #region CaseOf 'NotifyReason.DestroyChild'
            else if(arg.Reason == NotifyReason.DestroyChild)
            {
                // Only markers attached to a ParentConnectable are handled. The symmetric side of
                // both the parent and the marker is read from their names, giving three handled
                // cases; when both are symmetric, nothing is removed.
                if(objNotifier is Marker && (objNotifier as Marker).ParentConnectable != null)
                {
                    Marker aMarker = objNotifier as Marker;
                    string strInfo = null;

                    SymmetricManager sm = null;
                    IXRANEX.Managed.SymmetricType stOffsetType = INamedImpl.GetSymmetricTypeFromName((aMarker.ParentConnectable as INamed).Name);
                    IXRANEX.Managed.SymmetricType stMarkerType = INamedImpl.GetSymmetricTypeFromName(aMarker.Name);

                    //##Case Of(Free Event Alone)
                    if(stOffsetType == IXRANEX.Managed.SymmetricType.None && stMarkerType == IXRANEX.Managed.SymmetricType.None)
                    {
                        // Both free: the marker leaves the dictionary, then the navigator tree
                        // when its remove info is non-blank and a document exists.
                        Markers.Remove(aMarker);
                        strInfo = aMarker.GetModelNavigateorRenameRemoveInfo();
                        if(strInfo != null && !strInfo.Trim().Equals(string.Empty) && Document != null)
                        {
                            (Document as Document3D).ChildRemove(aMarker, strInfo);
                            return;
                        }
                    }
                    //##Case Of(Free And Symmetric Event In one SymmetricManager)
                    else if(stOffsetType == SymmetricType.None && stMarkerType != SymmetricType.None)
                    {
                        // Symmetric marker on a free parent: after removing the marker, its
                        // manager is looked up by the marker's NonSymmetricName; an indexer
                        // exception is treated as no manager and ends the handling.
                        Markers.Remove(aMarker);
                        strInfo = aMarker.GetModelNavigateorRenameRemoveInfo();
                        if(strInfo != null && !strInfo.Trim().Equals(string.Empty) && Document != null)
                        {
                            (Document as Document3D).ChildRemove(aMarker, strInfo);
                        }

                        try { sm = SymmetricManagers[aMarker.NonSymmetricName]; }
                        catch(System.Exception)
                        {
                            return;
                        }

                        if(sm == null) return;

                        Marker oppMarker = null;

                        // For a Left manager the opposite marker is its Right side; any other
                        // SymType takes the Left side.
                        if(sm.SymType == IXRANEX.Managed.SymmetricType.Left) oppMarker = sm.Right as Marker;
                        else oppMarker = sm.Left as Marker;

                        if(oppMarker != null)
                        {
                            // The opposite marker is removed from the dictionary and the tree. If
                            // it is missing, the method returns and the manager is kept.
                            Markers.Remove(oppMarker);
                            strInfo = oppMarker.GetModelNavigateorRenameRemoveInfo();
                            if(strInfo != null && !strInfo.Trim().Equals(string.Empty) && Document != null)
                            {
                                (Document as Document3D).ChildRemove(oppMarker, strInfo);
                            }
                        }
                        else
                        {
                            return;
                        }

                        if(sm != null)
                        {
                            // The manager that paired the two markers is removed last, from both
                            // the dictionary and the navigator.
                            SymmetricManagers.Remove(sm);

                            strInfo = sm.GetModelNavigateorRenameRemoveInfo();
                            if(strInfo != null && !strInfo.Trim().Equals(string.Empty) && Document != null)
                            {
                                (Document as Document3D).ChildRemove(sm, strInfo);
                            }
                        }
                        return;
                    }
                    //##Case Of(Symmetric Offset And Free Marker)
                    else if(stOffsetType != SymmetricType.None && stMarkerType == SymmetricType.None)
                    {
                        try
                        {
                            //##remove marker
                            if(Document == null) return;

                            // Symmetric parent with a free marker: the manager is found in the
                            // document by the parent's NonSymmetricName; with no document or no
                            // manager, nothing is removed, not even this marker.
                            sm = Document.Find((aMarker.ParentConnectable as INamed).NonSymmetricName) as SymmetricManager;

                            if(sm == null) return;

                            Markers.Remove(aMarker);

                            strInfo = aMarker.GetModelNavigateorRenameRemoveInfo();
                            // The document is known to be non-null here because of the check
                            // above, so only the info string is tested.
                            if(strInfo != null && !strInfo.Trim().Equals(string.Empty))
                            {
                                (Document as Document3D).ChildRemove(aMarker, strInfo);
                            }

                            //##
                            //remove anything
                            SolidBody sb = null;

                            // The mirror body is the side opposite the parent: a Right parent
                            // gives sm.Left, a Left parent gives sm.Right, and either must be a
                            // SolidBody.
                            if(stOffsetType.Equals(SymmetricType.Right)) sb = sm.Left as SolidBody;
                            else if(stOffsetType.Equals(SymmetricType.Left)) sb = sm.Right as SolidBody;

                            if(sb != null)
                            {
                                // The mirrored marker is found on that body by this marker's
                                // NonSymmetricName, destroyed, removed from that body's Markers
                                // and then from the tree. Any exception shows only its stack
                                // trace.
                                Marker marker = sb.Find(aMarker.NonSymmetricName) as Marker;

                                if(marker != null)
                                {
                                    marker.DestroyObject();

                                    sb.Property.Markers.Remove(marker);

                                    strInfo = marker.GetModelNavigateorRenameRemoveInfo();
                                    if(strInfo != null && !strInfo.Trim().Equals(string.Empty))
                                    {
                                        (Document as Document3D).ChildRemove(marker, strInfo);
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                        catch(Exception e)
                        {
                            MessageBox.Show(e.StackTrace);
                            return;
                        }
                    }
                }
            }
            #endregion //CaseOf 'NotifyReason.DestroyChild'
        }

        /// <summary>
        /// A Child wrapper for symmetric managers is created when the stored data lacked one; its
        /// held dictionary stays null until Initialize fills it. Errors are traced and swallowed.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            try
            {
                base.OnDeserialization(sender);

                if(m_dicSymmetricManagers == null)
                {
                    m_dicSymmetricManagers = new Child<Collections.NamedObjectDictionary<SymmetricManager>, ObjectBase.Update>(this);
                }
            }
            catch(System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
        }
        #endregion //methods

    }

    #endregion //BodyPropertyBase

    #region BodyProperty

    /// <summary>
    /// Concrete body property that stores the mass and six moment-of-inertia entries as Variables.
    /// </summary>
    [Serializable]
    public class BodyProperty : BodyPropertyBase, ICheckLinkForCircularReferenceBeforeDeserialize
    {
        /// <summary>
        /// Six inertia wrappers are created with empty objects; Initialize or the MomentOfInertia
        /// setter must fill them before the value getters are used.
        /// </summary>
        public BodyProperty()
        {
            m_Mass = new Child<Variable, ObjectBase.Update>(this);
            m_arMomentOfInertia = new Child<Variable, ObjectBase.Update>[6]
                    {new Child<Variable, ObjectBase.Update>(this)
                    , new Child<Variable, ObjectBase.Update>(this)
                    , new Child<Variable, ObjectBase.Update>(this)
                    , new Child<Variable, ObjectBase.Update>(this)
                    , new Child<Variable, ObjectBase.Update>(this)
                    , new Child<Variable, ObjectBase.Update>(this)};
        }

        /// <summary>
        /// Unlike the base slots, the mass and inertia are overwritten on every call. Values are
        /// formatted with the invariant culture, so the decimal separator does not depend on the
        /// locale.
        /// </summary>
        public override void Initialize(IXRANEX.Managed.Unit.ConvertFactor factor)
        {
            base.Initialize(factor);

            // With no factor the mass is "1.0"; with factor["M"] equal to 1000 it becomes "1000".
            Mass = new Variable((factor == null) ? "1.0" : (1.0*factor["M"]).ToString(CultureInfo.InvariantCulture));
            // Entries 0 to 2 default to 1.0 times factor["ML^2"], or "1.0" with no factor, while
            // entries 3 to 5 get " 0.0".
            for(int i=0; i<6; i++)
                m_arMomentOfInertia[i].Object = new Variable(
                    (i<3) ? ((factor == null) ? "1.0" : (1.0*factor["ML^2"]).ToString(CultureInfo.InvariantCulture)) : " 0.0");
        }

        #region member variables

        private Child<Variable, ObjectBase.Update> m_Mass;
        private Child<Variable, ObjectBase.Update>[] m_arMomentOfInertia;
        #endregion //member variables

        #region member properties

        public override double MassValue
        {
            // Requires the Mass variable to be set, since its Value is read directly.
            get { return m_Mass.Object.Value; }
        }

        public override double[] MomentOfInertiaValue
        {
            get
            {
                // A new array is built on each call, so callers may change it without affecting
                // the stored variables.
                double[] dmi = new double[6];
                for(int i=0; i<6; i++)
                    dmi[i] = m_arMomentOfInertia[i].Object.Value;

                return dmi;
            }
        }

        public Variable Mass
        {
            get { return m_Mass; }
            set { m_Mass.Object = value; }
        }

        /// <summary>
        /// Serialized as a MomentOfInertia array of Element items. The getter returns a new array,
        /// but it holds the same Variable instances.
        /// </summary>
        [XmlArray("MomentOfInertia")]
        [XmlArrayItem("Element", typeof(Variable))]
        public Variable[] MomentOfInertia
        {
            get
            {
                Variable[] varMI = new Variable[6];
                for(int i=0; i<6; i++)
                    varMI[i] = m_arMomentOfInertia[i].Object;

                return varMI;
            }
            set
            {
                // Copies value.Length entries starting at index 0. More than six entries overrun
                // the wrapper array, and fewer leave the remaining entries unchanged.
                for(int i=0; i<value.Length; i++)
                    m_arMomentOfInertia[i].Object = value[i];
            }
        }
        #endregion //member properties

        /// <summary>
        /// After the base handling, a DimensionChanged notification re-raises OnUpdate with this as
        /// the sender; other reasons get no further handling here.
        /// </summary>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);

            if(arg.Reason == NotifyReason.DimensionChanged) raise_OnUpdate(this, arg);
        }

        /// <summary>
        /// Empty virtual hook; this class does nothing with the relation info.
        /// </summary>
        public virtual void GeomUpdate(GetRelationInfoEventArgs arg) { }
    }

    #endregion //BodyProperty

    #endregion // Property
}
