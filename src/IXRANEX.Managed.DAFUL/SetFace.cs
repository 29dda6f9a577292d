/*
 * Groups faces of one body into a named set that the 3D document tracks and that contact, gap and
 * marker objects can reference. The face list lives in a TopologyList held by a Child link.
 * RegisterFaceset and PostAddToDocument keep the document's faceset registration matched to that
 * list. LinkRequestUpdate rebuilds, shrinks or destroys the set as the parent body or its faces
 * change, and records each change in the history registers. Contact options are kept in the
 * Attributes dictionary: property getters add defaults when an entry is missing, and the template
 * writer and reader save and restore those entries as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD;
using IXRANEX.Managed.ComponentWrapper;
using IXRANEX.Managed.DAFUL.reference;
using IXRANEX.Managed.DAFUL.History;
using IXRANEX.Managed.History;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Utility;

namespace IXRANEX.Managed.DAFUL
{
    /// <summary>
    /// A serializable sub-entity whose elements are Face objects. Its parent body is reached
    /// through ParentBody, and its connectable owner through Connectable. Most contact queries are
    /// answered from the first face, or by walking every face in FaceList.
    /// </summary>
    [Serializable()]
    public class SetFace : SubEntity, IContactableRigid3D, IContactableRigid, IContactable3D, IContactable, IBodyAnalysisType, IObjectSet, IReferencable, ITemplateObject, IChainedSegmentConnector, IChainedSegmentContact, IArgument, IMultiChangable, IFaceSetComponent, ITopologyset, IConnectable, IMarkerParent, IEntityRelation, IHasBody, ITemperatureComponent, IConvectionComponent, IHeatFlowComponent, IHeatFluxComponent, IGeometricalComponent, IFaceSetInformation, IFaceInformation, IGapTarget
    {
        /// <summary>
        /// Set through IsBaseGeometry, which calls SetModified only when the value actually
        /// changes. Initialize resets it to false.
        /// </summary>
        bool m_bBaseGeometry;
        /// <summary>
        /// Set through IsActionGeometry with the same change-only SetModified rule. Initialize
        /// resets it to false.
        /// </summary>
        bool m_bActionGeometry;

        /// <summary>
        /// Set through IsRepresentedAsBSurface, which marks the object modified only on a real
        /// change.
        /// </summary>
        bool m_bRepresentedAsBSurface;

        /// <summary>
        /// Appended after a "^" to build ConnectableName and ConnectableFullName when the analysis
        /// type is not Rigid. It is only written through the ConnectablePostfixName setter.
        /// </summary>
        [NonSerialized]
        string m_strConnectablePostfixName;

        /// <summary>
        /// Holds the parent body. LinkRequestUpdate compares notifiers against this object to tell
        /// body events from face or variable events.
        /// </summary>
        Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None> m_lnkParentBody;
        /// <summary>
        /// Stays null in a live object. It is only non-null right after deserializing data that
        /// stored faces here, and SetDocHandleOnDeserialized moves it into m_lstFaceNew and clears
        /// it.
        /// </summary>
        TopologyList<Face> m_lstFace;
        /// <summary>
        /// Owns the live face list that TopologyList and FaceList expose.
        /// </summary>
        Child<TopologyList<Face>, ObjectBase.Update> m_lstFaceNew;

        /// <summary>
        /// Leaves the face list unset, so Initialize must run to create it. This constructor does
        /// not add the facet attributes.
        /// </summary>
        public SetFace()
            : base("ProxyVMObject_Faceset")
        {
            m_lnkParentBody = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            m_lstFace = null;
            m_lstFaceNew = new Child<TopologyList<Face>, ObjectBase.Update>(this);
            m_strConnectablePostfixName = string.Empty;
        }

        /// <summary>
        /// Creates the face list at once and seeds the facet attributes, so a set built by name is
        /// ready to use without Initialize.
        /// </summary>
        public SetFace(string strName)
            : base("ProxyVMObject_Faceset")
        {
            this.Name = strName;
            m_lnkParentBody = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            m_lstFace = null;
            m_lstFaceNew = new Child<TopologyList<Face>, ObjectBase.Update>(this);
            m_lstFaceNew.Object = new TopologyList<Face>(this);
            m_strConnectablePostfixName = string.Empty;
			SetFacettingAttribute();
        }

		/// <summary>
		/// Adds each entry only when its key is absent, so calling this again never overwrites
		/// values already chosen.
		/// </summary>
		private void SetFacettingAttribute()
		{
			if (false == this.Attributes.ContainsKey("FacetRefinement"))
			{
				// The default refinement values and flags are passed as given to the attribute
				// constructor.
				this.Attributes.Add("FacetRefinement", new AttributeFacetRefinement(new Variable("0.0"), new Variable("15.0"), new Variable("0.0"), true, true, true, false, true));
			}
			if (false == this.Attributes.ContainsKey("UseFacetProperty"))
			{
				this.Attributes.Add("UseFacetProperty", new AttributeUseFacetProperty(true));
			}
		}

        /// <summary>
        /// Creates a list only when none exists, so faces already loaded, for example by
        /// deserialization, survive initialization.
        /// </summary>
        public override void Initialize(Unit.ConvertFactor factor)
        {
            base.Initialize(factor);

            m_bBaseGeometry = false;
            m_bActionGeometry = false;

            m_bRepresentedAsBSurface = false;

            //old Faceset has m_lstFace
            //in serialize state, m_lstFace must be null
            if (null == this.TopologyList)
            {
                m_lstFaceNew.Object = new TopologyList<Face>(this);
            }
        }

        /// <summary>
        /// Event handler when it changed 
        /// </summary>
        /// <param name="objNotifier">Object of notifier</param>
        /// <param name="arg">LinkEventArgs include Notify reason</param>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            // Base handling runs first. Every branch below adds set-specific reactions on top of
            // it.
            base.LinkRequestUpdate(objNotifier, arg);

            CAD.Body body = null;
            // Resolves the geometric body. A notifier that is a CAD Body is used directly;
            // otherwise it is treated as a SolidBody and its Property.Geometry is used.
            if (objNotifier == ParentBody)
            {
                body = objNotifier as Body;
                if (null == body && null != (objNotifier as SolidBody).Property)
                {
                    body = (objNotifier as SolidBody).Property.Geometry;
                }

            }

            // On a translated body that is in a document, only color-driven sets are rebuilt.
            // Index-driven sets keep their faces and fall through to the face checks below.
            if (body != null && null != body.Document && NotifyReason.TRANSLATED == arg.Reason)
            {
                if (AttributeFacesetTypeBase.FacesetType.Color == this.AttribType)
                {
                    // Clears the set and refills it with the body's faces that match the stored
                    // color list. The document registration is then rebuilt and MODIFIED is
                    // raised.
                    this.RemoveAllFace();
                    List<CAD.Face> listFaces = body.GetFaces(((AttributeFacesetTypeColor)(this.Attributes["FacesetType"])).ColorList);
                    foreach (CAD.Face face in listFaces)
                    {
                        this.AddFace(face);
                    }
                    this.RegisterFaceset();
                    this.raise_OnUpdate(this, new LinkEventArgs(NotifyReason.MODIFIED));
                }
            }
            else if ((body != null) && (arg.Reason == NotifyReason.DESTROYED))
            {
                // When the parent body is destroyed, the current face keys are written to the
                // history register before the set destroys itself. The early return skips every
                // later check.
                int nCount = this.GetCount();
                if (0 < nCount)
                {
                    UIntPtr[] arKey = new UIntPtr[nCount];
                    for (int i = 0; i < nCount; i++)
                    {
                        arKey[i] = this.GetElementKey(i);
                    }
                    IXRANEX.Managed.History.RegisterFaceSetEvent.RegisterFaceSetModified(Key, arKey);
                }

                this.LinkRequestDestroy(objNotifier, arg);
                return;
            }
            else if ((body != null) && (arg.Reason == NotifyReason.RETRANSLATING))
            {
                // A retranslating body only raises MODIFIED, then continues into the face checks.
                this.raise_OnUpdate(this, new LinkEventArgs(NotifyReason.MODIFIED));
            }

            // An empty set, or one with no list, has nothing further to react to.
            if (null == FaceList || 0 >= FaceList.Count)
            {
                return;
            }

            // A wrapped event is judged by its inner argument. This way a destroy carried inside
            // another notification is still recognised.
            LinkEventArgs argEvent = arg;
            if (null != arg && null != arg.InnerEventArgument)
            {
                argEvent = arg.InnerEventArgument;
            }

            DestroyEventArgs argDestroyEvent = argEvent as DestroyEventArgs;
            if (null != argDestroyEvent)
            {
                if (DestroyType.DESTROY == argDestroyEvent.Type)
                {
                    // When the max penetration expression variable is destroyed, it is replaced by
                    // a constant Variable holding its last value. The contact setting therefore
                    // survives the loss of the referenced variable.
                    if (objNotifier == this.MaxPenetration)
                    {
                        if (false == this.Attributes.ContainsKey("MaxPenetration"))
                        {
                            this.Attributes.Add("MaxPenetration", new AttributeSurfaceOption());
                        }
                        (this.Attributes["MaxPenetration"] as AttributeMaxPenetration).Value = new Variable(this.MaxPenetration.Value);
                        return;
                    }
                    else if (objNotifier == this.HalfThickness)
                    {
                        // Same detachment for half thickness: the setter stores a new constant
                        // Variable with the current value.
                        this.HalfThickness = new Variable(this.HalfThickness.Value);
                        return;
                    }
                    else if ((objNotifier is Variable) && this.Attributes.ContainsKey("FacetRefinement"))
                    {
                        // Any other destroyed Variable is passed to the facet refinement
                        // attribute, which holds its own variables.
                        AttributeFacetRefinement afr = this.Attributes["FacetRefinement"] as AttributeFacetRefinement;
                        afr.LinkRequestUpdate(objNotifier, arg);
                        return;
                    }
                }
            }
            else 
            {
                // A translated face is logged in both history registers and dropped from the set.
                // Registration is then rebuilt and MODIFIED is raised, so listeners see the
                // smaller set.
                if (objNotifier is Face && NotifyReason.TRANSLATED == arg.Reason)
                {
                    IXRANEX.Managed.History.RegisterFaceSetEvent.RegisterFaceSetModified(this.Key, new UIntPtr[] { (objNotifier as Face).Key });
                    History.SetFaceRemoveEvent.RegisterFaceSetModified(this.Key, (objNotifier as Face).Key);
                    this.RemoveFace(objNotifier as Face);
                    this.RegisterFaceset();
                    this.raise_OnUpdate(this, new LinkEventArgs(NotifyReason.MODIFIED));
                    return;
                }
                else if (objNotifier is Face && NotifyReason.DESTROYED == arg.Reason)
                {
                    // A destroyed face is logged and removed. Unlike the translated case,
                    // registration is not rebuilt and no update is raised here.
                    IXRANEX.Managed.History.RegisterFaceSetEvent.RegisterFaceSetModified(this.Key, new UIntPtr[] { (objNotifier as Face).Key });
                    this.RemoveFace(objNotifier as Face);
                    return;
                }
                else if ((arg.Reason == NotifyReason.GET_RELATIONINFO) && (objNotifier == Connectable))
                {
                    // Answers a relation query broadcast by the connectable by adding this set to
                    // the relation list that GetChildList collects.
                    GetRelationInfoEventArgs argRelationInfo = arg as GetRelationInfoEventArgs;
                    argRelationInfo.AddSubEntityList(this);
                }
            }
        }

        public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
        {
            // Both arguments null marks a direct destroy rather than a notification. Only then are
            // the face keys recorded. The body-destroyed path has already recorded them before it
            // calls in with real arguments.
            if (null == objNotifier && null == arg)
            {
                int nCount = this.GetCount();
                if (0 < nCount)
                {
                    UIntPtr[] arKey = new UIntPtr[nCount];
                    for (int i = 0; i < nCount; i++)
                    {
                        arKey[i] = this.GetElementKey(i);
                    }
                    IXRANEX.Managed.History.RegisterFaceSetEvent.RegisterFaceSetModified(Key, arKey);
                }
            }

            base.LinkRequestDestroy(objNotifier, arg);
        }

        public override bool FixUp(ObjectBase ob)
        {
            // Re-registers all faces with the document before the base fix-up runs.
            this.RegisterFaceset();

            return base.FixUp(ob);
        }

        public override List<IEventProvider> GetTargetListForUpdate()
        {
            // Combines the base targets with destroy listeners that do not ask to skip updates.
            // Duplicates between the two lists are not removed.
            List<IEventProvider> lstEventProvider = base.GetTargetListForUpdate();

            List<IEventProvider> lstAll = new List<IEventProvider>();
            lstAll.AddRange(lstEventProvider);

            List<ObjectBase> lstEP = this.UntypedEventCore.GetInvocationDestroyTargetList();

            foreach (ObjectBase ob in lstEP)
            {
                if (false == ob.SkipUpdateObjectImpl())
                {
                    lstAll.Add(ob);
                }
            }

            return lstAll;
        }

        protected override bool GetModelNavigatorInformationImpl(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, bool bHasChild)
        {
            try
            {
                // Fails as soon as the base navigator data cannot be produced.
                if (false == base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
                {
                    return false;
                }

                // For a set whose connectable implements IFacesetCreatable, an EntityInfo child
                // describing that connectable is appended. This is done only when children are
                // requested.
                if (bHasChild && this.Connectable as IFacesetCreatable != null)
                {
                    INamed name = this.Connectable as INamed;

                    System.Xml.XmlElement ele = xmlDom.CreateElement("EntityInfo");
                    ((INavigatorItem)name).GetModelNavigatorInformationBase(xmlDom, ele, false);
                    xmlEle.AppendChild(ele);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user in an error box and reported as false instead
                // of propagating.
                System.Windows.Forms.MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
        }

        public bool GetGeometryNavigatorInformation(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle)
        {
            // An unnamed set produces no geometry navigator entry.
            if (null == this.Name || this.Name.Equals(string.Empty))
            {
                return false;
            }
            // The displayed name is FullName without its first character.
            xmlEle.SetAttribute("name", this.FullName.Substring(1));

            if (null == this.FullName || this.FullName.Equals(string.Empty))
            {
                return false;
            }

            xmlEle.SetAttribute("full_name", this.FullName);

            string typeName = this.GetType().ToString();

            if (null == typeName || typeName.Equals(string.Empty))
            {
                return false;
            }

            xmlEle.SetAttribute("type", typeName);
            xmlEle.SetAttribute("use_name", "name");

            // Writes the key as upper-case hex with a 0x prefix, for example a key of 255 becomes
            // "0xFF".
            string strKey = "0x" + UInt64.Parse(this.Key.ToString()).ToString("X");
            if (null == strKey || strKey.Equals(string.Empty))
            {
                return false;
            }
            xmlEle.SetAttribute("key", strKey);

            return true;
        }

        public bool GetPointDirection(ref VectorBase point, ref VectorBase direction, IReferencable reference)
        {
            // Uses only the first face's facet data. Both outputs are reset to new vectors even
            // when the set is empty and false is returned.
            Face face = (0 < FaceList.Count) ? this.FaceList[0].Object : null;

            point = new Vector();
            direction = new Vector();
            if (null == face)
            {
                return false;
            }

            return face.GetPointAndDirectionFromFacet(ref point, ref direction);
        }

        public bool GetPointDirectionOnGeometry(ref VectorBase point, ref VectorBase direction, IReferencable reference)
        {
            point = new Vector();
            // Defaults the direction to +Z. The first face is then asked for its point and
            // direction with 0.5, 0.5 arguments.
            direction = new Vector(0, 0, 1);
            Face face = null;
            if (0 < FaceList.Count)
            {
                face = this.FaceList[0].Object;
            }

            if (null == face)
            {
                return false;
            }
            return face.GetPointAndDirection(ref point, ref direction, 0.5, 0.5);
        }

        public bool GetDefaultMaxPenetration(ref double dMaxPenetration, IReferencable reference)
        {
            // The default penetration comes from the first face. An empty set returns false and
            // leaves dMaxPenetration untouched.
            if (null == FaceList || 0 == FaceList.Count)
            {
                return false;
            }

            Face face = FaceList[0].Object;
            return face.GetDefaultMaxPenetration(ref dMaxPenetration);
        }

        #region Attribute Property

        /// <summary>
        /// Marks the object modified before storing, and only when the value differs.
        /// </summary>
        public bool IsBaseGeometry
        {
            get { return m_bBaseGeometry; }
            set
            {
                if (value != m_bBaseGeometry)
                {
                    SetModified();
                    m_bBaseGeometry = value;
                }
            }
        }

        public bool IsActionGeometry
        {
            get { return m_bActionGeometry; }
            set
            {
                if (value != m_bActionGeometry)
                {
                    SetModified();
                    m_bActionGeometry = value;
                }
            }
        }

        public BodyAnalysisType AnalysisType
        {
            get
            {
                // A SolidBody connectable supplies its own analysis type. Any other connectable,
                // or none, counts as Rigid.
                SolidBody solidBody = Connectable as SolidBody;
                if (null != solidBody)
                {
                    return solidBody.AnalysisType;
                }

                return BodyAnalysisType.Rigid;
            }
        }

        public Variable MaxPenetration
        {
            get
            {
                // When the entry is missing or has another type, the lookup or cast throws. The
                // default is then computed from the first face and stored. For an empty set the
                // stored value stays 0.0.
                try
                {
                    return (this.Attributes["MaxPenetration"] as AttributeMaxPenetration).Value;
                }
                catch (Exception) //attribute 추가하기 이전데이터
                {
                    double value = 0.0;
                    this.GetDefaultMaxPenetration(ref value,null);
                    this.Attributes.Add("MaxPenetration", new AttributeMaxPenetration(new Variable(value)));
                    return (this.Attributes["MaxPenetration"] as AttributeMaxPenetration).Value;
                }
            }
        }

        public Variable HalfThickness
        {
            get
            {
                try
                {
                    // A missing or mistyped entry is replaced with a default of half thickness
                    // "0.0" and automatic smoothing.
                    return (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).HalfThickness;
                }
                catch (Exception) //attribute 추가하기 이전데이터
                {
                    this.Attributes.Add("SurfaceOption", new AttributeSurfaceOption(new Variable("0.0"), SurfaceSmoothing.AUTOMATIC));
                    return (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).HalfThickness;
                }
            }

            set
            {
                // A default attribute is added first, so setting the value works even on data
                // without the entry.
                if (false == this.Attributes.ContainsKey("SurfaceOption"))
                {
                    this.Attributes.Add("SurfaceOption", new AttributeSurfaceOption());
                }
                (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).HalfThickness = value;
            }
        }

        public SurfaceSmoothing SurfaceSmoothingType
        {
            get
            {
                try
                {
                    // Shares the SurfaceOption entry with HalfThickness. Whichever getter runs
                    // first on data without it creates the default.
                    return (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).SurfaceSmoothingType;
                }
                catch (Exception) //attribute 추가하기 이전데이터
                {
                    this.Attributes.Add("SurfaceOption", new AttributeSurfaceOption(new Variable("0.0"), SurfaceSmoothing.AUTOMATIC));
                    return (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).SurfaceSmoothingType;
                }
            }

            set
            {
                // Adds a default SurfaceOption when missing, so the smoothing type always has a
                // place to be stored.
                if (false == Attributes.ContainsKey("SurfaceOption"))
                {
                    Attributes.Add("SurfaceOption", new AttributeSurfaceOption());
                }
                (Attributes["SurfaceOption"] as AttributeSurfaceOption).SurfaceSmoothingType = value;
            }
        }

        public IConnectable Connectable
        {
            get
            {
                // The parent body is used when it is connectable itself. Otherwise the owner of
                // its owner is tried, and null is returned when neither fits.
                IConnectable connectable = ParentBody as IConnectable;
                if (null != connectable)
                {
                    return connectable;
                }

                if (null != ParentBody && null != this.ParentBody.Owner && null != this.ParentBody.Owner.Owner)
                {
                    connectable = this.ParentBody.Owner.Owner as IConnectable;
                }

                return connectable;
            }
        }

        public bool IsRepresentedAsBSurface
        {
            get { return m_bRepresentedAsBSurface; }
            set
            {
                if (value != m_bRepresentedAsBSurface)
                {
                    SetModified();
                    m_bRepresentedAsBSurface = value;
                }
            }
        }

		public bool IsFacetingForGeometryRepresentation
		{
			get
			{
				try
				{
					// A missing or mistyped UseFacetProperty entry is replaced with a
					// default-constructed one.
					return (this.Attributes["UseFacetProperty"] as AttributeUseFacetProperty).Use;
				}
				catch (Exception) //attribute 추가하기 이전데이터
				{
					this.Attributes.Add("UseFacetProperty", new AttributeUseFacetProperty());
					return (this.Attributes["UseFacetProperty"] as AttributeUseFacetProperty).Use;
				}
			}
			set
			{
				if (false == this.Attributes.ContainsKey("UseFacetProperty"))
				{
					// A default attribute is added first when missing, so the flag can always be
					// set.
					this.Attributes.Add("UseFacetProperty", new AttributeUseFacetProperty());
				}
				(this.Attributes["UseFacetProperty"] as AttributeUseFacetProperty).Use = value;
			}

		}
        #endregion

        #region IObjectSet members

        /// <summary>
        /// A set with no list counts as empty rather than failing.
        /// </summary>
        public int GetCount()
        {
            if (null == FaceList)
            {
                return 0;
            }
            return FaceList.Count;
        }

        public UIntPtr GetElementKey(int nIndex)
        {
            // Out-of-range indices, negative or at least the count, give a zero key instead of
            // throwing.
            if (0 > nIndex || GetCount() <= nIndex)
            {
                return UIntPtr.Zero;
            }

            return FaceList[nIndex].Object.Key;
        }

        public Type GetElementType()
        {
            return typeof(Face);
        }

        #endregion // IObjectSet members

        #region IReferencable members

        void IReferencable.MakeReference(LinkedList<Reference> lstRef)
        {
            MakeReferenceImpl(lstRef);
        }

        bool IReferencable.Referencable
        {
            get { return true; }
        }

        bool IReferencable.Visible
        {
            get { return false; }
        }

        protected virtual void MakeReferenceImpl(LinkedList<Reference> lstRef)
        {
            // Adds exactly one ReferenceSetFace for the whole set, not one per face.
            lstRef.AddLast(new ReferenceSetFace(this));
        }

        #endregion

        #region IMarkerParent members

        public MarkerParentType ParentType
        {
            // Markers attached to a face set are treated as children of a rigid body, framed in
            // the subsystem.
            get { return MarkerParentType.RBODY; }
        }

        public MarkerReferenceFrameType ReferenceFrameType
        {
            get { return MarkerReferenceFrameType.SubSystem; }
        }

        #endregion

        #region IContactableRigid members

        public TMatrix Center
        {
            get
            {
                // The set has no frame of its own; it borrows the connectable's center, or null
                // when there is none.
                if (null != this.Connectable)
                {
                    return this.Connectable.Center;
                }

                return null;
            }
        }

        public string ConnectableName
        {
            get
            {
                // Rigid sets report the connectable's name. Otherwise the set's own name is joined
                // with the postfix: a set "FS1" with postfix "P" gives "FS1^P".
                if (BodyAnalysisType.Rigid == AnalysisType)
                {
                    return Connectable.ConnectableName;
                }
                return Name + "^" + m_strConnectablePostfixName;
            }
        }

        public string ConnectableFullName
        {
            get
            {
                // Same rule as ConnectableName, but built from FullName.
                if (BodyAnalysisType.Rigid == AnalysisType)
                {
                    return Connectable.ConnectableFullName;
                }
                return FullName + "^" + m_strConnectablePostfixName;
            }
        }

        public string ConnectablePostfixName
        {
            set { m_strConnectablePostfixName = value; }
        }

        public Vector ConnectablePosition
        {
            // Assignments are accepted and ignored.
            set { }
        }

        public ObjectBase ConnectableBody
        {
            get
            {
                return Connectable as ObjectBase;
            }
        }

        public IBody Body
        {
            get
            {
                return Connectable as IBody;
            }
        }
        #endregion

        #region method for face

        public virtual void AddFace(Face face)
        {
            // A face is added only while no connectable is known, or when the face's body belongs
            // to the same connectable through its owner's owner. Faces from other bodies are
            // dropped silently.
            if (Connectable == null || (face.Body != null && Connectable == face.Body.Owner.Owner))
                TopologyList.Add(face);
        }

        public void RemoveFace(Face face)
        {
            TopologyList.Remove(face, true);
        }

        public void RemoveAllFace()
        {
            // Only clears the list. Callers such as the color rebuild must call RegisterFaceset
            // afterwards to update the document.
            TopologyList.Clear();
        }

        public override void PostAddToDocument()
        {            
            base.PostAddToDocument();

            // Registers every face key with the document once the set joins it.
            int iCount = GetCount();

            if (typeof(Face) != GetElementType())
            {
                return;
            }

            Document3D document = this.Document as Document3D;

            // When the parent Body is invalid, a zero key is registered once per face instead of
            // the real face keys.
            if (this.ParentBody is Body && (this.ParentBody as Body).Invalid)
            {
                for (int i = 0; i < iCount; i++)
                {
                    document.RegisterFaceset(Key, UIntPtr.Zero, true);
                }
            }
            else
            {
                for (int i = 0; i < iCount; i++)
                {
                    document.RegisterFaceset(Key, GetElementKey(i), true);
                }
            }
        }

        public override void PostRemoveFromDocument()
        {
            base.PostRemoveFromDocument();

            // Clears all of this set's registrations by passing a zero key with false.
            if (typeof(Face) == GetElementType())
            {
                (Document as Document3D).RegisterFaceset(Key, UIntPtr.Zero, false);
            }
        }
        #endregion

        #region Properties

        [System.Xml.Serialization.XmlElement(typeof(Linker<ObjectBase>))]
        public ObjectBase ParentBody
        {
            get { return this.m_lnkParentBody.Object; }
            set { m_lnkParentBody.Object = value; }
        }

        public TopologyList<Face> TopologyList
        {
            get
            {
                // Reads and replaces the list held by the Child link, so the set owns whatever
                // list is assigned.
                return m_lstFaceNew.Object;
            }
            set
            {
                m_lstFaceNew.Object = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<Link<Face, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>> FaceList
        {
            get
            {
                if (null != TopologyList)
                {
                    // Exposes the underlying link list, so edits through it bypass AddFace's body
                    // check.
                    return this.TopologyList.LstLnkTopology;
                }

                return null;
            }
        }

        public AttributeFacesetTypeBase.FacesetType AttribType
        {
            get
            {
                // Sets without a FacesetType attribute are treated as index-based and are never
                // rebuilt by color.
                if (this.Attributes.ContainsKey("FacesetType"))
                {
                    return (this.Attributes["FacesetType"] as AttributeFacesetTypeBase).Type;
                }

                return AttributeFacesetTypeBase.FacesetType.Index;
            }
        }

        #endregion // Properties

        /// <summary>
        /// Rebuilds the document registration from scratch. It first clears it with a zero key and
        /// false, then registers each face key with true. Three faces give one clear call and three
        /// register calls.
        /// </summary>
        private void RegisterFaceset()
        {
            Document3D document = this.Document as Document3D;
            document.RegisterFaceset(this.Key, UIntPtr.Zero, false);
            if (0 != this.TopologyList.Count)
            {
                for (int i = 0; i < this.TopologyList.LstLnkTopology.Count; i++)
                {
                    document.RegisterFaceset(this.Key, this.TopologyList.LstLnkTopology[i].Object.Key, true);
                }
            }
        }



        #region ITemplate Members

        void ITemplateObject.ReadTemplate(System.Xml.XmlReader reader)
        {
            this.ReadTemplateImpl(reader);
        }

        void ITemplateObject.WriteTemplate(System.Xml.XmlWriter writer)
        {
            this.WriteTemplateImpl(writer);
        }

        bool ITemplateObject.IsReadAndWrite()
        {
            return true;
        }

        bool ITemplateObject.SkipToUpdateSymmetric()
        {
            return false;
        }

        void ITemplateObject.BeforeReadTemplate() { }

        void ITemplateObject.AfterReadTemplate() { }
        #endregion

        public static bool IsContactableWithNormalVector(VectorBase targetDirection, VectorBase toolDirection)
        {
            // Normalizes both vectors in place, so callers' direction vectors change length. The
            // dot product is rounded to the configured significant figure before Acos.
            int iSignificantFigure = Utility.Convert.SignificantFigure;
            targetDirection.MakeUnitVector();
            toolDirection.MakeUnitVector();

            double dDotProduct = Math.Round(toolDirection.DotProduct(targetDirection), iSignificantFigure);

            dDotProduct = Math.Acos(dDotProduct);

            dDotProduct = dDotProduct * 180 / Math.PI;

            // True only for an angle above 90 and up to 180 degrees, meaning the normals oppose
            // each other. Opposite vectors give a dot of -1 and 180 degrees, which is true.
            // Perpendicular vectors give 90 degrees and parallel vectors give 0, both false.
            if (Math.Abs(dDotProduct) > 90.0 && Math.Abs(dDotProduct) <= 180.0)
            {
                return true;
            }

            return false;
        }

        public override void ResetInvalidEntity()
        {
            // Nothing to reset when there is no list.
            if (null == this.TopologyList)
            {
                return;
            }

            TopologyList<Face> lstTop = this.TopologyList;

            int iSize = lstTop.Count;

            for (int i = 0; i < iSize; i++)
            {
                UIntPtr key = lstTop[i].Key;

                // Resolves the body the same way as LinkRequestUpdate: a Body directly, otherwise
                // the SolidBody's geometry.
                Body body = this.ParentBody as Body;
                if (null == body)
                {
                    body = (this.ParentBody as SolidBody).Property.Geometry;
                }

                Face face = body.Faces[0];

                // Every entry is replaced with the body's first face. The set is then disabled
                // until rebuilt.
                lstTop[i] = face;
            }

            this.Enabled = false;
        }

        protected override void WriteTemplateImpl(System.Xml.XmlWriter writer)
        {
            // Each option section is always written, empty when its attribute is missing. The
            // reader can then step through the same element order.
            writer.WriteStartElement("SetFace");

            writer.WriteStartElement("Entity");
            base.WriteTemplateImpl(writer);
            writer.WriteEndElement(); // Entity

            writer.WriteStartElement("MaxPenetration");
            if (true == this.Attributes.ContainsKey("MaxPenetration"))
            {
                ITemplateObjectImpl.WriteVariable("MaxPenetration", (this.Attributes["MaxPenetration"] as AttributeMaxPenetration).Value, writer);
            }
            writer.WriteEndElement(); // MaxPenetration

            writer.WriteStartElement("SurfaceOption");
            if (true == this.Attributes.ContainsKey("SurfaceOption"))
            {
                ITemplateObjectImpl.WriteVariable("HalfThickness", (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).HalfThickness, writer);
                writer.WriteElementString("SurfaceSmoothingType", (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).SurfaceSmoothingType.ToString());
            }
            writer.WriteEndElement();

            writer.WriteStartElement("FacetRefinement");
            if (true == this.Attributes.ContainsKey("FacetRefinement"))
            {
                // The four use flags are written before the four variables. The reader expects
                // exactly this order.
                writer.WriteElementString("UseMaximumGridLine", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseMaximumGridLine.ToString());
                writer.WriteElementString("UseMaximumFacetSize", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseMaximumFacetSize.ToString());
                writer.WriteElementString("UseSurfaceAngularTolerance", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseSurfaceAngularTolerance.ToString());
                writer.WriteElementString("UseFacetAspectRatio", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseFacetAspectRatio.ToString());

                ITemplateObjectImpl.WriteVariable("MaximumGridLine", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).MaximumGridLine, writer, false);
                ITemplateObjectImpl.WriteVariable("MaximumFacetSize", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).MaximumFacetSize, writer, false);
                ITemplateObjectImpl.WriteVariable("SurfaceAngularTolerance", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).SurfaceAngularTolerance, writer, false);
                ITemplateObjectImpl.WriteVariable("FacetAspectRatio", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).FacetAspectRatio, writer, false);
            }
            writer.WriteEndElement(); // FacetRefinement

            writer.WriteEndElement(); //SetFace
        }
        protected override void ReadTemplateImpl(System.Xml.XmlReader reader)
        {
            reader.MoveToContent();

            // Works on a subtree, so a malformed section cannot move the outer reader past this
            // object.
            System.Xml.XmlReader xmlSub = reader.ReadSubtree();
            try
            {
                xmlSub.ReadToDescendant("SetFace");

                xmlSub.ReadToDescendant("Entity");
                base.ReadTemplateImpl(xmlSub);

                xmlSub.ReadToNextSibling("MaxPenetration"); //optional
                // Values are only read into attributes that already exist here. A template never
                // creates missing attributes, and absent entries leave their XML unread.
                if (true == this.Attributes.ContainsKey("MaxPenetration"))
                {
                    xmlSub.ReadToDescendant("MaxPenetration");
                    if ("MaxPenetration" == xmlSub.Name)
                    {
                        ITemplateObjectImpl.ReadVariable("MaxPenetration",
                                                         (this.Attributes["MaxPenetration"] as
                                                          AttributeMaxPenetration).Value, xmlSub);
                    }

                }

                xmlSub.ReadToNextSibling("SurfaceOption"); //optional
                if (true == this.Attributes.ContainsKey("SurfaceOption"))
                {
                    xmlSub.ReadToDescendant("HalfThickness");
                    if ("HalfThickness" == xmlSub.Name)
                    {
                        ITemplateObjectImpl.ReadVariable("HalfThickness",
                                                         (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).HalfThickness, xmlSub);
                        // The smoothing type falls back to AUTOMATIC for any text other than the
                        // two named values.
                        string strSurfaceSmoothingType = xmlSub.ReadElementString("SurfaceSmoothingType");

                        SurfaceSmoothing surface = SurfaceSmoothing.AUTOMATIC;
                        if (SurfaceSmoothing.NO_SMOOTHING.ToString() == strSurfaceSmoothingType)
                        {
                            surface = SurfaceSmoothing.NO_SMOOTHING;
                        }
                        else if (SurfaceSmoothing.SMOOTHING.ToString() == strSurfaceSmoothingType)
                        {
                            surface = SurfaceSmoothing.SMOOTHING;
                        }
                        else
                        {
                            surface = SurfaceSmoothing.AUTOMATIC;
                        }

                        (this.Attributes["SurfaceOption"] as AttributeSurfaceOption).SurfaceSmoothingType = surface;

                    }
                    
                }
                // Skips over a trailing whitespace node by reading the end element, so the next
                // sibling search starts at the right depth.
                if (System.Xml.XmlNodeType.Whitespace == xmlSub.NodeType)
                {
                    xmlSub.ReadEndElement(); // Entity's close
                }

                xmlSub.ReadToNextSibling("FacetRefinement"); //gettting ready for FacetRefinement

                if (true == this.Attributes.ContainsKey("FacetRefinement"))
                {
                    // UseMaximumGridLine is optional. Without it the flag is set to false and the
                    // MaximumGridLine variable is not read. The other three flags and variables
                    // are required.
                    bool bHasMaximumGridLine = xmlSub.ReadToDescendant("UseMaximumGridLine");
                    bool bUseMaximumGridLine = false;
                    if (bHasMaximumGridLine == true)
                    {
                        bUseMaximumGridLine = bool.Parse(xmlSub.ReadElementString());
                    }
                    
                    (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseMaximumGridLine = bUseMaximumGridLine;

                    xmlSub.ReadToDescendant("UseMaximumFacetSize");
                    bool bUseMaximumFacetSize = bool.Parse(xmlSub.ReadElementString());
                    (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseMaximumFacetSize = bUseMaximumFacetSize;

                    xmlSub.ReadToDescendant("UseSurfaceAngularTolerance");
                    bool bUseSurfaceAngularTolerance = bool.Parse(xmlSub.ReadElementString());
                    (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseSurfaceAngularTolerance = bUseSurfaceAngularTolerance;

                    xmlSub.ReadToDescendant("UseFacetAspectRatio");
                    bool bUseFacetAspectRatio = bool.Parse(xmlSub.ReadElementString());
                    (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).UseFacetAspectRatio = bUseFacetAspectRatio;

                    if (bHasMaximumGridLine == true)
                    {
                        ITemplateObjectImpl.ReadVariable("MaximumGridLine", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).MaximumGridLine, xmlSub);
                    }
                    
                    ITemplateObjectImpl.ReadVariable("MaximumFacetSize", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).MaximumFacetSize, xmlSub);
                    ITemplateObjectImpl.ReadVariable("SurfaceAngularTolerance", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).SurfaceAngularTolerance, xmlSub);
                    ITemplateObjectImpl.ReadVariable("FacetAspectRatio", (this.Attributes["FacetRefinement"] as AttributeFacetRefinement).FacetAspectRatio, xmlSub);
                }

            }
            finally
            {
                // Closing the subtree reader leaves the outer reader on this element's end.
                // Whitespace there is skipped so the caller lands on content.
                xmlSub.Close();

                if (System.Xml.XmlNodeType.Whitespace == reader.NodeType)
                {
                    reader.MoveToContent(); ;
                }
            }
        }

        IEnumerable<ObjectBase> IEntityRelation.GetChildList()
        {
            List<ObjectBase> childList = new List<ObjectBase>();
            // Starts with connectors found through destroy listeners, then adds objects that
            // answer a relation query broadcast from this set.
            childList.AddRange(GetConnectorList(UntypedEventCore.GetInvocationDestroyTargetList()));

            GetRelationInfoEventArgs arg = new GetRelationInfoEventArgs();
            raise_OnUpdate(this, arg);
            childList.AddRange(arg.RelationList);

            // Recurses into every answering object that is both connectable and an entity
            // relation. Duplicates across levels are not filtered.
            arg.RelationList
                .Where(item => item is IConnectable)
                .Where(item => item is IEntityRelation)
                .ToList()
                .ForEach(item => childList.AddRange(((item as IEntityRelation).GetChildList())));

            return childList;
        }

        private List<ObjectBase> GetConnectorList(List<ObjectBase> target)
        {
            List<ObjectBase> result = new List<ObjectBase>();
            foreach (ObjectBase ob in target)
            {
                // Only markers whose container is a connector contribute.
                Marker marker = ob as Marker;
                if (null == marker)
                {
                    continue;
                }

                IConnector connector = marker.Container as IConnector;
                if (null == connector)
                {
                    continue;
                }

                // A connector is kept only when the document's local lookup by its name returns an
                // equal object. Each connector is added once.
                ObjectBase localCopy = this.Document.FindLocal((connector as INamed).Name);
                if (null != localCopy && false == result.Contains(connector as ObjectBase))
                {
                    if (localCopy.Equals(connector))
                    {
                        result.Add(connector as ObjectBase);
                    }
                }
            }

            return result;
        }

        public string ReferenceType
        {
            get { return Properties.Resources.SIG_FACESET; }
        }

        #region ISerializable

        [System.Runtime.Serialization.OnDeserialized]
        private void SetDocHandleOnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            //this is same with ISerializable because direvied class which has ISerializable must call base class's constructor

            if (null == m_lstFace)
            {
                return;
            }

            // The stored list is moved into a new Child link only when none was deserialized. It
            // is detached from its old container first. The old field is cleared in either case.
            if (null == m_lstFaceNew)
            {
                m_lstFaceNew = new Child<TopologyList<Face>, ObjectBase.Update>(this);
                m_lstFace.SetContainer(null, false);
                m_lstFaceNew.Object = m_lstFace;
            }

            m_lstFace = null;
        }
        #endregion ISerializable

        #region IFaceSetInformation Members
        public virtual double GetMinimumDistance(IFaceInformation compare_info, TMatrix mat, TMatrix compare_mat)
        {
            VectorBase[] arDirection = null;
            return this.GetMinimumDistanceAndDirection(compare_info, mat, compare_mat, ref arDirection);
        }

        public virtual double GetMinimumDistanceAndDirection(IFaceInformation compare_info, TMatrix mat, TMatrix compare_mat, ref VectorBase[] arDirection)
        {
            // Patch sets compute the distance themselves. The call is made from their side with
            // the two matrices swapped.
            if (compare_info is IPatchSetInformation)
            {
                return compare_info.GetMinimumDistanceAndDirection(this, compare_mat, mat, ref arDirection);
            }

            // -1 means no distance yet. An empty set returns -1 and leaves arDirection unchanged.
            double dMinDistance = -1;
            List<VectorBase[]> ListDirection = new List<VectorBase[]>();

            foreach (var FaceLink in this.FaceList)
            {
                double dDistance = -1;
                VectorBase[] arFaceDirection = null;
                IFaceInformation tempFace = FaceLink.Object;

                // Another face set is asked about each of this set's faces, with matrices swapped.
                // Any other target is measured from each face toward it.
                if (compare_info is IFaceSetInformation) // use dof elimination
                {
                    dDistance = compare_info.GetMinimumDistanceAndDirection(tempFace, compare_mat, mat, ref arFaceDirection);
                }
                else // use gap
                {
                    dDistance = tempFace.GetMinimumDistanceAndDirection(compare_info, mat, compare_mat, ref arFaceDirection);
                }

                // Keeps the smallest distance and collects direction pairs that tie with it.
                // Distances 2.0, 1.5, 1.5 end with a minimum of 1.5 and two tied pairs, because
                // the list is reset when 1.5 first appears.
                if (0 > dMinDistance || dMinDistance > dDistance)
                {
                    dMinDistance = dDistance;
                    arDirection = arFaceDirection;

                    ListDirection.Clear();
                    ListDirection.Add(arFaceDirection.Clone() as VectorBase[]);
                }
                else if (dMinDistance == dDistance)
                {
                    ListDirection.Add(arFaceDirection.Clone() as VectorBase[]);
                }
            }

            // With ties, the first pair whose normals oppose each other is preferred. If none
            // oppose, the direction of the first minimum found is kept.
            if (1 < ListDirection.Count)
            {
                foreach (VectorBase[] direction in ListDirection)
                {
                    if (IsContactableWithNormalVector(direction[0], direction[1]) == true)
                    {
                        arDirection = direction;
                        break;
                    }
                }
            }

            return dMinDistance;
        }

        public virtual void GetPointAndConnectivity(ref VectorBase[] arPt, ref int[] arConnectivity, ref int[] arNumOfConnectivity, Reference reference)
        {
            List<VectorBase> listPt = new List<VectorBase>();
            List<int> listConnectivity = new List<int>();
            List<int> listNumOfConnectivity = new List<int>();

            foreach (var FaceLink in this.FaceList)
            {
                IFaceInformation tempFace = FaceLink.Object;
                // The output arrays receive each face's mesh in turn and are then overwritten with
                // the merged result.
                tempFace.GetPointAndConnectivity(ref arPt, ref arConnectivity, ref arNumOfConnectivity, null);
                int nOffset = listPt.Count;
                listPt.AddRange(arPt);
                // Shifts each face's indices by the points gathered so far. If the first face has
                // 4 points, index 0 of the second face becomes 4.
                listConnectivity.AddRange(arConnectivity.Select(i => i + nOffset));
                listNumOfConnectivity.AddRange(arNumOfConnectivity);
            }

            arPt = listPt.ToArray();
            arConnectivity = listConnectivity.ToArray();
            arNumOfConnectivity = listNumOfConnectivity.ToArray();
        }
        #endregion

        #region IGapTarget Members

        Variable IGapTarget.Gap
        {
            // The gap used for gap contact is the half thickness. Reading it creates the
            // SurfaceOption entry when missing.
            get { return this.HalfThickness; }
        }

        #endregion
    }
}
