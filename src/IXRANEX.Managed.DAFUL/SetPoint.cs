/*
 * Keeps, in an obsolete setting, an analysis type for each linked body, and turns that map into
 * and from strings made of a hex key, a bar and the enum name. After deserialization it copies the
 * Rigid and Nodal entries into a BodyAnalysisSetting held by the configuration. SetPointBase is a
 * face set that also owns a list of Range children, each a transform plus a radius Variable. It
 * relays link notifications from those ranges and from parent bodies to its Owner. SetPoint adds
 * static helpers that write a point set, its faces and its ranges to an XML string keyed by hex
 * object handles, and that rebuild or refresh a point set from that string.
 */
using System;
using System.Collections.Generic;

using IXRANEX.Wrapper;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD;
using System.Xml;
using System.Xml.Serialization;

using IXRANEX.Managed.Render;

namespace IXRANEX.Managed.DAFUL
{
    /// <summary>
    /// The five selection overrides call the base member first and then mirror the change into the
    /// private link dictionary. The string array and PostDeserialize read that dictionary.
    /// </summary>
    [Serializable]
    [Obsolete]
    public class SolidBodyAnalysisSetting : ToolkitMultiSelectionSettingBase<SolidBodyAnalysisType>
    {
        #region member variables
        /// <summary>
        /// Keys are links owned by this setting. Each lookup builds a fresh Link, so finding an
        /// existing entry depends on the LinkEqualityComparer given to the dictionary treating two
        /// links to one object as equal.
        /// </summary>
        private DictionarySolidBodyLink m_dicSolidBodyLink;
        #endregion

        #region constructor
        public SolidBodyAnalysisSetting()
        {
            m_dicSolidBodyLink = new DictionarySolidBodyLink();
        }
        #endregion

        [XmlArrayItem("Element"), XmlArray("SolidBodyAnalysis")]
        public string[] SolidBodyAnalysisArray
        {
            // Each entry becomes the linked object's key in upper-case hex with a 0x prefix, a
            // bar, and the enum name; for example, key 255 with Nodal gives "0xFF|Nodal". A null
            // link, or a link whose object is not an ObjectBase, throws instead of being skipped,
            // so one bad entry fails the whole read.
            get
            {
                List<string> lstSolidBodyKey = new List<string>();
                if (m_dicSolidBodyLink != null && 0 < m_dicSolidBodyLink.Count)
                {
                    string strInfo = string.Empty;
                    foreach (KeyValuePair<ILink,SolidBodyAnalysisType> _link in m_dicSolidBodyLink)
                    {
                        if (null == _link.Key) throw new System.Exception("The ILink object is null.");

                        ObjectBase ob = _link.Key.LinkedObject as ObjectBase;
                        if (null == ob) throw new System.Exception("The SolidBody object is null.");

                        strInfo = "0x" + ob.Key.ToUInt64().ToString("X");
                        strInfo += "|";
                        strInfo += _link.Value.ToString();

                        lstSolidBodyKey.Add(strInfo);
                    }
                }   // if(m_dicSolidBodyLink != null)

                return lstSolidBodyKey.ToArray();
            }

            // Replaces the whole map, so earlier entries are dropped even when every string fails
            // to parse. Each string is parsed inside its own try block, so a bad entry is skipped
            // and the remaining ones still load.
            set
            {
                m_dicSolidBodyLink = new DictionarySolidBodyLink();
                if (null != value && 0 < value.Length)
                {
                    string[] vElement = null;
                    UIntPtr iPtr;
                    ObjectBase ob;
                    SolidBodyAnalysisType analysisType;
                    Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> _link;

                    foreach (string strKeyValue in value)
                    {
                        try
                        {
                            vElement = strKeyValue.Split('|');
                            if (2 != vElement.Length) throw new System.Exception("The string value is not proper.");

                            if (string.IsNullOrEmpty(vElement[0])) throw new System.Exception("The FullName of SolidBody is null.");
                            // Convert.ToUInt64 with base 16 accepts the 0x prefix written by the
                            // getter, so "0xFF" parses to 255.
                            iPtr = new UIntPtr(Convert.ToUInt64(vElement[0], 16));

                            ob = ObjectBase.GetObjectByKey(iPtr);
                            // An entry whose key does not resolve to an object throws here and is
                            // skipped by the catch below.
                            if (null == ob) throw new System.Exception("The key string can not be converted to SolidBody.");

                            analysisType = SolidBodyAnalysisType.Rigid;
                            // IsDefined compares names case-sensitively, so although Parse ignores
                            // case, only exact names pass. For example, "nodal" throws here and
                            // that entry is dropped.
                            if (System.Enum.IsDefined(typeof(SolidBodyAnalysisType), vElement[1]))
                            {
                                analysisType = (SolidBodyAnalysisType)(System.Enum.Parse(typeof(SolidBodyAnalysisType), vElement[1], true));
                            }
                            else throw new System.Exception("The Analysis Type of SolidBody can not be converted to Enumerator.");

                            // The link is owned by this setting, the same way Add and the lookups
                            // build theirs, so these keys compare alike.
                            _link = new Link<ObjectBase, LinkContainer.None,LinkContainer.None,LinkContainer.None>(this,ob);
                            m_dicSolidBodyLink.Add(_link, analysisType);
                        }
                        catch
                        {

                        }
                    }   // foreach(string strKeyValue in value)
                }   // if (null != value)
            }
        }

        /// <summary>
        /// Copies the keys into a list before assigning, because setting a value through the
        /// indexer while enumerating the dictionary would invalidate the enumerator and throw.
        /// Returns false if anything throws; with an empty map it returns true and changes nothing.
        /// </summary>
        public bool SetAnalysisTypeForAllSolidBody(SolidBodyAnalysisType type)
        {
            try
            {
                List<ILink> ilink = new List<ILink>();
                foreach (KeyValuePair<ILink, SolidBodyAnalysisType> vKeyValue in m_dicSolidBodyLink)
                {
                    ilink.Add(vKeyValue.Key);
                }

                foreach (ILink iKey in ilink)
                {
                    m_dicSolidBodyLink[iKey] = type;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        #region overloading
        /// <summary>
        /// While the dictionary is still being deserialized, the mirror step is skipped, because
        /// Dictionary restores its entries only in its OnDeserialization callback. An object that
        /// is already present keeps its existing type; SetSelection is the call that changes it.
        /// </summary>
        public override void Add(ObjectBase ob, SolidBodyAnalysisType type)
        {
            base.Add(ob, type);

            if (null == m_dicSolidBodyLink || m_dicSolidBodyLink.OnDeserialize)
                return;

            ObjectBase iSolid = ob;
            if (null == iSolid) throw new System.Exception("The object is not SolidBody Type.");

            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> vLink = new Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None>(this, iSolid);
            if (!m_dicSolidBodyLink.ContainsKey(vLink))
            {
                m_dicSolidBodyLink.Add(vLink, type);
            }
        }

        /// <summary>
        /// Removing an object that has no entry still returns true; false comes only from an
        /// exception while building or removing the link. A null dictionary or a null object throws
        /// instead of returning false.
        /// </summary>
        public override bool Remove(ObjectBase ob)
        {
            base.Remove(ob);

            if (null == m_dicSolidBodyLink)
                throw new System.Exception("The SolidBody dictionary container is null.");

            ObjectBase iSolid = ob;
            if (null == iSolid) throw new System.Exception("The object is not SolidBody Type.");

            try
            {
                Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> vLink = new Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None>(this, iSolid);
                if (m_dicSolidBodyLink.ContainsKey(vLink))
                {
                    m_dicSolidBodyLink.Remove(vLink);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The returned answer comes from the link dictionary, using a freshly built link for the
        /// lookup.
        /// </summary>
        public override bool Contains(ObjectBase ob)
        {
            base.Contains(ob);

            if (null == m_dicSolidBodyLink)
                throw new System.Exception("The SolidBody dictionary container is null.");

            ObjectBase iSolid = ob;
            if (null == iSolid) throw new System.Exception("The object is not SolidBody Type.");

            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> vLink = new Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None>(this, iSolid);
            return m_dicSolidBodyLink.ContainsKey(vLink);
        }

        /// <summary>
        /// Inserts the type for the object, or overwrites it if present. During deserialization it
        /// returns true without touching the map.
        /// </summary>
        public override bool SetSelection(ObjectBase ob, SolidBodyAnalysisType type)
        {
            base.SetSelection(ob, type);

            if(null == m_dicSolidBodyLink || m_dicSolidBodyLink.OnDeserialize)
                return true;

            ObjectBase iSolid = ob;
            if (null == iSolid) throw new System.Exception("The object is not SolidBody Type.");

            try
            {
                Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> vLink = new Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None>(this, iSolid);
                if (m_dicSolidBodyLink.ContainsKey(vLink))
                {
                    m_dicSolidBodyLink[vLink] = type;
                }
                else
                {
                    m_dicSolidBodyLink.Add(vLink, type);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns Rigid without a lookup while the map is null or still being deserialized.
        /// Outside that window, an object with no entry throws instead of getting a default.
        /// </summary>
        public override SolidBodyAnalysisType GetSelection(ObjectBase ob)
        {
            base.GetSelection(ob);

            if (null == m_dicSolidBodyLink || m_dicSolidBodyLink.OnDeserialize)
                return SolidBodyAnalysisType.Rigid;

            ObjectBase iSolid = ob;
            if (null == iSolid) throw new System.Exception("The object is not SolidBody Type.");

            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> vLink = new Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None>(this, iSolid);
            if (m_dicSolidBodyLink.ContainsKey(vLink))
            {
                return m_dicSolidBodyLink[vLink];
            }
            
            throw new System.Exception("The object to get SolidBodyAnalysisType does not containe.");
        }
        #endregion

        #region CompatibleVersion
        /// <summary>
        /// Finds the BodyAnalysisSetting registered under that name, creating and registering one
        /// if it is absent, then copies each entry into it. Only Rigid and Nodal are mapped to a
        /// BodyAnalysisType here; any other value is not carried over.
        /// </summary>
        public override void PostDeserialize(Managed.Simulation.Configuration config)
        {
            BodyAnalysisSetting _setting = config.GetToolkitSetting("BodyAnalysisSetting") as BodyAnalysisSetting;
            if (null == _setting)
            {
                _setting = new BodyAnalysisSetting();
                config.AddToolkitSetting("BodyAnalysisSetting", _setting);
            }  

            foreach (ILink _link in m_dicSolidBodyLink.Keys)
            {
                if (m_dicSolidBodyLink[_link] == SolidBodyAnalysisType.Rigid)
                {
                    _setting.SetSelection(_link.LinkedObject as ObjectBase, BodyAnalysisType.Rigid);
                }
                else if (m_dicSolidBodyLink[_link] == SolidBodyAnalysisType.Nodal)
                {
                    _setting.SetSelection(_link.LinkedObject as ObjectBase, BodyAnalysisType.Nodal);
                }
            }
        }

        #region member class
        /// <summary>
        /// A Dictionary that records whether it is mid-deserialization. The serialization
        /// constructor sets the flag, and OnDeserialization clears it after the base has rebuilt
        /// the entries, so the outer class can tell a map not yet filled from a real one.
        /// </summary>
        [Serializable]
        [Obsolete]
        private class DictionarySolidBodyLink : Dictionary<ILink, SolidBodyAnalysisType>, System.Runtime.Serialization.ISerializable, System.Runtime.Serialization.IDeserializationCallback
        {
            public DictionarySolidBodyLink()
                : base(new LinkEqualityComparer())
            {
                OnDeserialize = false;
            }

            public DictionarySolidBodyLink(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
                OnDeserialize = true;
            }

            public override void OnDeserialization(object sender)
            {
                // The base call must run first: clearing the flag before it would let callers use
                // the map before its entries are restored.
                base.OnDeserialization(sender);
                OnDeserialize = false;
            }

            public bool OnDeserialize { get; set; }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Ranges are held as Child wrappers with this object as their parent. RangeList exposes the
    /// wrappers, while Ranges exposes the bare Range objects used for XML.
    /// </summary>
    [Serializable]
    public abstract class SetPointBase : SetFace, IPointSetComponent
    {
        #region member variables
        protected List<Child<Range, ObjectBase.Update>> m_lstRange;
        #endregion

        #region constructor method

        public SetPointBase()
            : base()
        {
            m_lstRange = new List<Child<Range, ObjectBase.Update>>();
        }

        public SetPointBase(string strName)
            : base(strName)
        {
            m_lstRange = new List<Child<Range, ObjectBase.Update>>();
        }

        #endregion

        #region ILinkNotify Member

        /// <summary>
        /// Base handling runs first, then the event kind picks one branch. A Delete event replaces
        /// a deleted radius, and a Destroy event is pushed to the Owner. Shown and UserDefined
        /// reasons reach the Owner only under the conditions below.
        /// </summary>
        public override void LinkRequestUpdate(Object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);

            DestroyEventArgs vArg = arg as DestroyEventArgs;
            if (null != vArg)
            {
                if (DestroyType.Delete == vArg.Type)
                {
                    // Ranges returns null when there are no ranges, hence the empty-array
                    // fallback.
                    foreach (Range iRange in Ranges ?? new Range[0])
                    {
                        if (objNotifier == iRange.Radius)
                        {
                            // A range whose radius was the deleted Variable gets a new Variable
                            // built from the same value, so the range keeps its size. For example,
                            // a deleted radius of 2.5 becomes a new Variable built from 2.5.
                            iRange.Radius = new Variable(iRange.Radius.Value);
                        }
                    }
                }
                else if (DestroyType.Destroy == vArg.Type)
                {
                    // Parent Body 의 파괴는 광역적으로 일어납니다.
                    // 이 경우는 반드시 Master 에서 Slave 로 일어나는 경우이기 때문에 PointSet 은 Body 에서 파괴되는 방식을 따릅니다.
                    // Push-down 
                    if (null != Owner) Owner.LinkRequestDestroy(this, arg);
                }
            }
            else if (null != arg && NotifyReason.Shown == arg.Reason)
            {
                // Only owners that draw an icon are told to refresh, by raising a Creation update
                // on themselves.
                if (null != Owner && Owner is IDrawIcon)
                {
                    Owner.raise_OnUpdate(Owner, new LinkEventArgs(NotifyReason.Creation));
                }
            }
            else if (null != arg && NotifyReason.UserDefined == arg.Reason)
            {
                // The type is looked up by assembly-qualified name at run time. If it cannot be
                // found, GetType returns null and the event is not forwarded.
                Type vType = Type.GetType("IXRANEX.Managed.DAFUL.MeshFree.Weld,VMDMeshFree");
                if (null != Owner && null != vType && vType.IsInstanceOfType(Owner))
                {
                    Owner.LinkRequestUpdate(objNotifier, arg);
                }
            }
        }

        /// <summary>
        /// Nothing happens when the set has neither an Owner nor a ParentBody. A Destruction notice
        /// from a Body or SolidBody is forwarded to the Owner before the base handling runs.
        /// </summary>
        public override void LinkRequestDestroy(Object objNotifier, LinkEventArgs arg)
        {
            if (null == Owner && null == ParentBody) return;

            if (null != Owner && null != arg && NotifyReason.Destruction == arg.Reason)
            {
                if ((objNotifier is Body) || (objNotifier is SolidBody))
                {
                    Owner.LinkRequestDestroy(objNotifier, arg);
                }
            }

            base.LinkRequestDestroy(objNotifier, arg);
        }
        #endregion

        #region member method
        /// <summary>
        /// Always returns true. The range is appended after any existing ones, with no check for
        /// duplicates.
        /// </summary>
        public bool AddRange(Range range)
        {
            Child<Range, ObjectBase.Update> _child = new Child<Range, ObjectBase.Update>(this);
            _child.Object = range;

            m_lstRange.Add(_child);
            return true;
        }
        #endregion

        #region MemberVariable

        [XmlIgnore]
        public List<Child<Range, ObjectBase.Update>> RangeList
        {
            get
            {
                return m_lstRange;
            }

            set
            {
                m_lstRange = value;
            }
        }

        [XmlArrayItem(typeof(AbstractXmlSerializer<Range>))]
        public Range[] Ranges
        {
            get
            {
                // An empty list yields null, not an empty array, so callers such as
                // GetFormattedData and LinkRequestUpdate must handle null.
                if (null == m_lstRange) return null;

                int nRange = m_lstRange.Count;
                if (0 == nRange) return null;
                Range[] rArray = new Range[nRange];
                for (int i = 0; i < nRange; i++)
                {
                    rArray[i] = m_lstRange[i].Object;
                }
                return rArray;
            }

            // Clears the current ranges and rewraps each non-null entry with this object as
            // parent. Null entries are dropped, so the count read back can be smaller than the
            // array given.
            set
            {
                m_lstRange.Clear();
                int nRange = value.Length;
                for (int i = 0; i < nRange; i++)
                {
                    if (null != value[i])
                    {
                        m_lstRange.Add(new Child<Range, ObjectBase.Update>(this, value[i]));
                    }
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Concrete point set whose static members convert between a point set and the PointSet XML
    /// text that GetObject reads back.
    /// </summary>
    [Serializable]
    public class SetPoint : SetPointBase
    {
        #region static
        /// <summary>
        /// Builds a PointSet root carrying the keys of the set and of its parent body in
        /// 0x-prefixed upper-case hex; for example, key 6699 becomes 0x1A2B. It then appends one
        /// FACE element per face and one RANGE element per range, each filled from the matching
        /// overload's output. ParentBody must be set, because its key is read unconditionally.
        /// </summary>
        public static string GetFormattedData(SetPoint pointset)
        {
            string strKey = "0x" + pointset.Key.ToUInt64().ToString("X");
            string strParentKey = "0x" + pointset.ParentBody.Key.ToUInt64().ToString("X");
            XmlDocument pdoc = new XmlDocument();
            string definition = string.Format("<PointSet key=\"{0}\" parent=\"{1}\" isInitializeUI=\"False\"></PointSet>",
                                                strKey,
                                                strParentKey);
            pdoc.LoadXml(definition);
            XmlNode pnode = pdoc.DocumentElement;

            TopologyList<Face> tFaceList = pointset.TopologyList;
            for (int j = 0; j < tFaceList.Count; j++)
            {
                XmlElement pElement = pdoc.CreateElement("FACE");
                pElement.InnerXml = Utility.Serialization.GetInnerXml(GetFormattedData(tFaceList[j]));
                pnode.AppendChild(pElement);
            }
            Range[] ranges = pointset.Ranges;
            if (null != ranges)
            {
                foreach (Range r in ranges)
                {
                    XmlElement pElement = pdoc.CreateElement("RANGE");
                    pElement.InnerXml = Utility.Serialization.GetInnerXml(GetFormattedData(r));
                    pnode.AppendChild(pElement);
                }
            }

            return pdoc.OuterXml;
        }

        public static string GetFormattedData(Face face)
        {
            XmlDocument fdoc = new XmlDocument();
            fdoc.LoadXml("<FACE/>");
            XmlNode fnode = fdoc.DocumentElement;
            fnode.InnerXml = Utility.Serialization.GetInnerXml(Utility.Serialization.Serializer<Face>.Serialize(face));

            return fdoc.OuterXml;
        }

        public static string GetFormattedData(Range range)
        {
            return GetFormattedData(range.Transform, range.Radius);
        }

        /// <summary>
        /// Produces a RANGE element with Transform and Radius children holding the serialized form
        /// of each value. GetObject reads these two child names back.
        /// </summary>
        public static string GetFormattedData(TransformBase transform, Variable varRadius)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml("<RANGE/>");
            XmlNode xnode = xdoc.DocumentElement;

            XmlElement TransElement = xdoc.CreateElement("Transform");
            TransElement.InnerXml = Utility.Serialization.Serializer<TransformBase>.Serialize(transform);
            xnode.AppendChild(TransElement);

            XmlElement RadiusElement = xdoc.CreateElement("Radius");
            RadiusElement.InnerXml = Utility.Serialization.Serializer<Variable>.Serialize(varRadius);
            xnode.AppendChild(RadiusElement);

            return xdoc.OuterXml;
        }

        /// <summary>
        /// Returns an existing SetPoint when the key attribute resolves to one. Otherwise it
        /// creates a new one and writes its key back into strFormattedData through the ref
        /// parameter. Faces and ranges are rebuilt only when a parent key is present, and any
        /// exception yields null.
        /// </summary>
        public static SetPoint GetObject(ref string strFormattedData)
        {
            SetPoint pSet = null;
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external resources such as DTDs
                // referenced by the text.
                xdoc.XmlResolver = null;
                xdoc.LoadXml(strFormattedData);
                string key = xdoc.DocumentElement.GetAttribute("key");
                // An empty key or "0x0" counts as no key, so a new set is created below.
                if (!string.IsNullOrEmpty(key) && "0x0" != key)
                {

                    UIntPtr iKey = new UIntPtr(System.Convert.ToUInt64(key, 16));
                    pSet = ObjectBase.GetObjectByKey(iKey) as SetPoint;
                }
                if (null == pSet)
                {
                    pSet = new SetPoint("Unknown");
                    xdoc.DocumentElement.SetAttribute("key", "0x" + pSet.Key.ToUInt64().ToString("X"));
                    strFormattedData = xdoc.OuterXml;
                }

                string strParentKey = xdoc.DocumentElement.GetAttribute("parent");
                if (!string.IsNullOrEmpty(strParentKey) && "0x0" != strParentKey)
                {
                    if (null == pSet) pSet = new SetPoint("Unknown");
                    UIntPtr iParentKey = new UIntPtr(System.Convert.ToUInt64(strParentKey, 16));
                    ObjectBase pParent = ObjectBase.GetObjectByKey(iParentKey);

                    pSet.ParentBody = pParent;
                    // Clearing faces and ranges first makes the result mirror the text instead of
                    // adding to what an existing set already held.
                    pSet.RemoveAllFace();
                    pSet.m_lstRange.Clear();

                    foreach (XmlNode node in xdoc.DocumentElement.ChildNodes)
                    {
                        if (node.Name.Equals("FACE"))
                        {
                            // The face key is read from the key attribute of the Key child inside
                            // each FACE element. A missing node throws, and the whole call then
                            // returns null.
                            UIntPtr faceKey = new UIntPtr(System.Convert.ToUInt64(node.SelectSingleNode("Key").Attributes["key"].Value, 16));
                            ObjectBase pFace = ObjectBase.GetObjectByKey(faceKey);

                            pSet.AddFace(pFace as Face);
                        }
                        else if (node.Name.Equals("RANGE"))
                        {
                            XmlNode TransformNode = node.SelectSingleNode("Transform");
                            // The concrete transform class is named by the type attribute of the
                            // first child. A type not derived from TransformBase makes the call
                            // return null, even though faces handled before it were already
                            // applied to the set.
                            Type TransformType = Type.GetType(TransformNode.ChildNodes[0].Attributes["type"].Value);
                            if (!typeof(TransformBase).IsAssignableFrom(TransformType)) return null;
                            XmlSerializer Serializer = new XmlSerializer(TransformType);
                            System.IO.TextReader Reader = new System.IO.StringReader(TransformNode.InnerXml);
                            TransformBase transform = Serializer.Deserialize(Reader) as TransformBase;

                            XmlNode RadiusNode = node.SelectSingleNode("Radius");
                            Serializer = new XmlSerializer(typeof(Variable));
                            Reader = new System.IO.StringReader(RadiusNode.InnerXml);
                            Variable radius = Serializer.Deserialize(Reader) as Variable;

                            Range range = new Range(transform, radius);
                            pSet.AddRange(range);
                        }
                    }
                }

                return pSet;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region constructor method

        public SetPoint()
            : base() { ; }

        public SetPoint(string strName)
            : base(strName) { ; }
        #endregion
    }
}
