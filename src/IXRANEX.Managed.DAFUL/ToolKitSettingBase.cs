/*
 * Defines the base for toolkit setting containers, a generic variant that pairs each object with a
 * selection value, and BodyAnalysisSetting, which stores one BodyAnalysisType per body. The base
 * methods only reject null arguments and return neutral results, so overrides call them first and
 * then do the real work. BodyAnalysisSetting keeps a dictionary keyed by links from itself to each
 * body. Every change passes through AddBodyLink, RemoveBodyLink or SetBodyLink, which first record
 * a snapshot of the dictionary as a document history event. For XML the dictionary is flattened to
 * "0xKEY|Type" strings and rebuilt by looking each key up, and a flag on the dictionary makes Add,
 * SetSelection and GetSelection return early until deserialization ends.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IXRANEX.Managed.Join;
using IXRANEX.Managed.Pair;
using IXRANEX.Managed.Simulation;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD.Properties;
using IXRANEX.Managed.Properties;
using IXRANEX.Managed.History;
using IXRANEX.Managed.Tool;

namespace IXRANEX.Managed.DAFUL
{
    /// <summary>
    /// Configuration Object Base class
    /// </summary>
    [Serializable]
    public abstract class ToolKitSettingBase : LinkContainer
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ToolKitSettingBase()
        {

        }

        /// <summary>
        /// 오브젝트를 추가한다.
        /// </summary>
        /// <param name="ob"></param>
        public virtual void Add(ObjectBase ob)
        {
            // The base Add only validates; storing the object is left to overrides.
            if (null == ob)
            {
                throw new Exception("The object to add is null.");
            }
        }

        /// <summary>
        /// 오브젝트를 제거한다.
        /// </summary>
        /// <param name="ob"></param>
        public virtual bool  Remove(ObjectBase ob)
        {
            if (null == ob)
            {
                throw new Exception("The object to remove is null.");
            }
            // After validation the base reports false, so an override that ignores the base result
            // must give its own answer.
            return false ;
        }

        /// <summary>
        /// 오브젝트가 있는 지 확인한다.
        /// </summary>
        /// <param name="ob"></param>
        public virtual bool Contains(ObjectBase ob)
        {
            if (null == ob)
            {
                throw new Exception("The object to check existence is null.");
            }
            // Same pattern as Remove: validation, then false.
            return false;
        }

        /// <summary>
        /// Both arguments are checked before anything else; the base performs no replacement.
        /// </summary>
        public virtual void Replace(ObjectBase obOld, ObjectBase obNew)
        {
            if (null == obOld)
            {
                throw new Exception("The object to be replaced is null.");
            }
            if (null == obNew)
            {
                throw new Exception("The object to replace is null.");
            }
        }

        /// <summary>
        /// Empty hook that derived settings can override to run work after deserialization.
        /// </summary>
        public virtual void PostDeserialize(Configuration config)
        {
        }


    }

    /// <summary>
    /// 오브젝트마다 선택값을 설정하는 기능의 기반 클래스.
    /// </summary>
    [Serializable]
    public abstract class ToolkitMultiSelectionSettingBase<T> : ToolKitSettingBase
    {

        #region 생성자
        public ToolkitMultiSelectionSettingBase()
        {

        }

        #endregion

        /// <summary>
        /// 오브젝트를 추가한다.
        /// </summary>
        /// <param name="ob"></param>
        public override void Add(ObjectBase ob)
        {
            // The overrides below forward to the base, so a null object still throws here.
            base.Add(ob);
        }

        /// <summary>
        /// 오브젝트를 제거한다.
        /// </summary>
        /// <param name="ob"></param>
        public override bool  Remove(ObjectBase ob)
        {
            return base.Remove(ob);
        }

        /// <summary>
        /// 오브젝트가 있는 지 확인한다.
        /// </summary>
        /// <param name="ob"></param>
        public override bool Contains(ObjectBase ob)
        {
            return base.Contains(ob);
        }

        public override void Replace(ObjectBase obOld, ObjectBase obNew)
        {
            base.Replace(obOld, obNew);
        }

        /// <summary>
        /// 오브젝트와 선택값을 추가한다.
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="selection"></param>
        public virtual void Add(ObjectBase ob , T selection)
        {
            // Only the object is checked; the selection may be any value of T, including its
            // default.
            if (null == ob)
            {
                throw new Exception("The object is null.");
            }
        }

        /// <summary>
        /// 오브젝트의 선택값을 변경한다.
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="selection"></param>
        public virtual bool SetSelection(ObjectBase ob, T selection)
        {
            if (null == ob)
            {
                throw new Exception("The object is null.");
            }
            // The base accepts any non-null object and reports success.
            return true ;
        }

        /// <summary>
        /// Return the selection of the object includig in current container. 
        /// If the object is not in this container an exception will occur.
        /// </summary>
        /// <param name="ob">An instance of type T</param>
        /// <returns>Selection of the object of type T</returns>
        public virtual T GetSelection(ObjectBase ob)
        {
            if (null == ob)
            {
                throw new Exception("The object is null.");
            }
            // Returns default(T), which for an enum type is the value 0.
            return default(T);
        }


    }
    [Serializable]
    public class BodyAnalysisSetting : ToolkitMultiSelectionSettingBase<BodyAnalysisType>
    {
        #region private
        /// <summary>
        /// Keys are Link objects created fresh for each lookup, so finding an existing entry
        /// depends on the LinkEqualityComparer the dictionary is built with.
        /// </summary>
        private DictionaryBodyLink m_dicBodyLink;
        #endregion

        #region 생성자
        public BodyAnalysisSetting()
            : base()
        {
            m_dicBodyLink = new DictionaryBodyLink();
        }
        #endregion

        #region Serialize
        [XmlArray("BodyAnalysis")]
        [XmlArrayItem("Element")]
        public string[] BodyAnalysisArray
        {
            get
            {
                // Each entry becomes "0x" plus the body key in hex, a bar, and the type name, e.g.
                // key 0x1A2B with Rigid gives "0x1A2B|Rigid"; a null key or a linked object that
                // is not an ObjectBase throws rather than being skipped.
                List<string> lstBodyAnalysisString = new List<string>();
                if (null != m_dicBodyLink && 0 < m_dicBodyLink.Count)
                {
                    string strBodyInfo = string.Empty;
                    foreach (KeyValuePair<ILink, BodyAnalysisType> kv in m_dicBodyLink)
                    {
                        if (null == kv.Key)
                        {
                            throw new Exception("The ILink object is null.");
                        }
                        ObjectBase ob = kv.Key.LinkedObject as ObjectBase;
                        if (null == ob)
                        {
                            throw new Exception("The Body object is null.");
                        }
                        strBodyInfo = "0x" + ob.Key.ToUInt64().ToString("X");
                        strBodyInfo += "|";
                        strBodyInfo += kv.Value.ToString();
                        lstBodyAnalysisString.Add(strBodyInfo);
                    }
                }
                return lstBodyAnalysisString.ToArray();

            }
            set
            {
                // The old dictionary is replaced outright, and each string is parsed alone, so a
                // bad entry is dropped by the empty catch while the rest still load.
                m_dicBodyLink = new DictionaryBodyLink();
                if (null != value && 0 < value.Length)
                {
                    string[] eachStr = null;
                    foreach (string str in value)
                    {
                        try
                        {
                            // Exactly one '|' is allowed; "0x10|Rigid|x" splits into three parts
                            // and is dropped.
                            eachStr = str.Split('|');
                            if (2 != eachStr.Length)
                            {
                                throw new Exception("The string value is not proper.");
                            }
                            else if (string.IsNullOrEmpty(eachStr[0]))
                            {
                                throw new Exception("The FullName of Body is null.");
                            }
                            // Convert.ToUInt64 with base 16 accepts the "0x" prefix written by the
                            // getter, so "0x1A2B" parses to 6699.
                            nuint ptrKey = new UIntPtr(Convert.ToUInt64(eachStr[0], 16));
                            ObjectBase ob = ObjectBase.GetObjectByKey(ptrKey);
                            if (null == ob)
                            {
                                throw new Exception("The key string can not be converted to Body.");
                            }
                            BodyAnalysisType type = BodyAnalysisType.Rigid;
                            // The name must match a defined member as Enum.IsDefined checks it; a
                            // number string such as "0" is not a name, so that entry is dropped.
                            if (Enum.IsDefined(typeof(BodyAnalysisType), eachStr[1]))
                            {
                                type = (BodyAnalysisType)Enum.Parse(typeof(BodyAnalysisType), eachStr[1], true);
                            }
                            else
                            {
                                throw new Exception("The Analysis Type of Body can not be converted to Enumerator.");
                            }
                            // Goes through AddBodyLink, so a history snapshot is taken when a
                            // Document is set; a body listed twice makes Dictionary.Add throw, and
                            // the catch drops the second entry.
                            this.AddBodyLink(ob, type);
                        }
                        catch
                        {
                            // Do nothing.
                        }
                    }
                }
            }
        }


        #endregion

        #region Public  함수

        public bool SetAnalysisTypeForAllBody(BodyAnalysisType type)
        {
            try
            {
                // Keys are copied first, so the dictionary is not being enumerated while
                // SetBodyLink writes to it.
                List<ILink> lstKeys = new List<ILink>();
                foreach (KeyValuePair<ILink, BodyAnalysisType> kv in m_dicBodyLink)
                {
                    lstKeys.Add(kv.Key);
                }
                foreach (ILink key in lstKeys)
                {
                    // Each body records its own history snapshot; if one throws, false is returned
                    // and the bodies already handled keep the new type.
                    this.SetBodyLink(key, type);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Body Analysis Setting 을 추가한다.
        /// </summary>
        /// <param name="ob"></param>
        /// <param name="type"></param>
        public override void Add(ObjectBase ob, BodyAnalysisType type)
        {
            base.Add(ob, type);
            // With no dictionary, or while the dictionary is still being deserialized, Add stores
            // nothing.
            if (null == m_dicBodyLink || true == m_dicBodyLink.OnDeserialize)
            {
                return;
            }

            // BodyAnalysis 를 추가한다.
            ObjectBase body = ob;
            if (null == body)
            {
                throw new Exception("The object is not Body Type.");
            }
            Link<ObjectBase ,LinkContainer.None , LinkContainer.None , LinkContainer.None> key = new Link<ObjectBase,LinkContainer.None , LinkContainer.None , LinkContainer.None>(this, body);
            // A body that is already present keeps its current type; SetSelection is the way to
            // change it.
            if (false == m_dicBodyLink.ContainsKey(key))
            {
                AddBodyLink(body, type);
            }
        }

        /// <summary>
        /// 값이 제대로 들어 있는 지 확인한다.
        /// </summary>
        /// <returns></returns>
        public bool CheckData()
        {
            // An empty dictionary passes; any entry with a null key or a linked object that is not
            // an ObjectBase fails.
            foreach (KeyValuePair<ILink, BodyAnalysisType> kv in m_dicBodyLink)
            {
                if (null == kv.Key)
                {
                    return false;
                }
                if (null == kv.Key.LinkedObject as ObjectBase)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Body Analysis Setting 을 제거한다.
        /// </summary>
        /// <param name="ob"></param>
        public override bool  Remove(ObjectBase ob)
        {
            // The base result is ignored; true comes only when the body was present and its link
            // was removed, and any exception from Contains or RemoveBodyLink yields false.
            base.Remove(ob);
            if (null == m_dicBodyLink)
            {
                throw new Exception("The Body dictionary container is null.");
            }
            ObjectBase body = ob;
            if (null == body)
            {
                throw new Exception("The object is not Body Type.");
            }
            try
            {
                if (false == Contains(body))
                {
                    return false;
                }
                RemoveBodyLink(body);
                return true ;
            }
            catch (Exception )
            {
            }
            return false;
        }

        /// <summary>
        /// Body Analysis Setting 이 있는 지 확인한다.
        /// </summary>
        /// <param name="ob"></param>
        public override bool Contains(ObjectBase ob)
        {
            base.Contains(ob);
            if (null == m_dicBodyLink)
            {
                throw new Exception("The Body dictionary container is null.");
            }
            ObjectBase body = ob;
            if (null == body)
            {
                throw new Exception("The object is not Body Type.");
            }
            // A new link to the body is built only to test membership through the dictionary's
            // comparer.
            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> key = new Link<ObjectBase,LinkContainer.None,LinkContainer.None,LinkContainer.None>(this, body);
            return m_dicBodyLink.ContainsKey(key);
        }

        /// <summary>
        /// Body 의 해석 방식을 변경하고, 없으면 추가한다.
        /// </summary>
        /// <param name="ob">Body</param>
        /// <param name="type">해석 방식</param>
        public override bool SetSelection(ObjectBase ob, BodyAnalysisType type)
        {
            base.SetSelection(ob, type);
            // During deserialization the call reports success without storing anything.
            if (null == m_dicBodyLink || true == m_dicBodyLink.OnDeserialize)
            {
                return true ;
            }
            ObjectBase body = ob;
            if (null == body)
            {
                throw new Exception("The object is not Body Type.");
            }
            try
            {
                Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> key = new Link<ObjectBase,LinkContainer.None,LinkContainer.None,LinkContainer.None>(this, body);
                // An existing entry is updated in place, and a missing body is added, so
                // SetSelection works as an upsert.
                if (m_dicBodyLink.ContainsKey(key))
                {
                    SetBodyLink(key, type);
                }
                else
                {
                    AddBodyLink(body, type);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Body 의 해석 방식을 가져온다.
        /// </summary>
        /// <param name="ob">Body</param>
        /// <returns>Body 의 해석 방식</returns>
        public override  BodyAnalysisType GetSelection(ObjectBase ob)
        {
            base.GetSelection(ob);
            // While deserializing, Rigid is returned for any body without checking membership.
            if (null == m_dicBodyLink || true == m_dicBodyLink.OnDeserialize)
            {
                return BodyAnalysisType.Rigid ;
            }            
            ObjectBase body = ob;
            if (null == body)
            {
                throw new Exception("The object is not Body Type.");
            }
            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> key = new Link<ObjectBase,LinkContainer.None,LinkContainer.None,LinkContainer.None>(this, body);
            if (m_dicBodyLink.ContainsKey(key))
            {
                return m_dicBodyLink[key];
            }
            else
            {
                // A non-null body that is not in the dictionary throws rather than getting a
                // default type.
                throw new Exception("The object to get BodyAnalysisType does not containe.");
            }
        }

        #endregion

        #region Private 함수


        private void AddBodyLink(ObjectBase Body, BodyAnalysisType type)
        {
            // History Event

            if (null != Document)
            {
                // The snapshot is taken before the add, so it holds the dictionary as it was
                // before this change.
                this.DocumentSimpleValueModified();
            }
            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> key = new Link<ObjectBase,LinkContainer.None,LinkContainer.None,LinkContainer.None>(this, Body);
            m_dicBodyLink.Add(key, type);
        }
        private void RemoveBodyLink(ObjectBase Body)
        {
            // History Event
            DocumentSimpleValueModified();
            Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> key = new Link<ObjectBase,LinkContainer.None,LinkContainer.None,LinkContainer.None>(this, Body);
            if (m_dicBodyLink.ContainsKey(key))
            {
                m_dicBodyLink.Remove(key);
            }
        }
        private void SetBodyLink(ILink link, BodyAnalysisType type)
        {
            // History Event
            DocumentSimpleValueModified();
            m_dicBodyLink[link] = type;
        }
        /// <summary>
        /// Builds the history record: the native key of each linked body in dictionary order, a
        /// clone of the dictionary, and PreExecute as a callback; entries with a null linked object
        /// are skipped, so the key list can be shorter than the dictionary, and any exception is
        /// swallowed so the change itself still goes ahead.
        /// </summary>
        private void DocumentSimpleValueModified()
        {
            try
            {
                List<UIntPtr> lstKey = new List<UIntPtr>();
                foreach (ILink key in m_dicBodyLink.Keys)
                {
                    if (null != key.LinkedObject)
                    {
                        UIntPtr ptrKey = (key.LinkedObject as ObjectBase).Key;
                        lstKey.Add(ptrKey);
                    }
                }
                if (null != Document)
                {
                    DocumentSimpleValueModifiedEvent<DictionaryBodyLink>
                        .DocumentSimpleValueModified(Document, this, "m_dicBodyLink"
                                                    , m_dicBodyLink.Clone(), lstKey
                                                    , PreExecute);
                }
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// Rebuilds a saved dictionary by replacing each link whose object has become null with a
        /// new link to the body found by the saved key at the same position, e.g. two entries with
        /// the second link empty and keys [k1, k2] give a second entry for GetObjectByKey(k2) with
        /// its old type.
        /// </summary>
        private object PreExecute(object objKeyList, object objDictionary)
        {
            List<UIntPtr> lstKey = objKeyList as List<UIntPtr>;
            DictionaryBodyLink dic = objDictionary as DictionaryBodyLink;
            if (null == dic)
            {
                return null;
            }
            // When the counts differ the positions cannot be paired, so the dictionary is returned
            // unchanged; a null dictionary returns null.
            if (dic.Count != lstKey.Count)
            {
                return dic;
            }

            int index = 0;
            DictionaryBodyLink restoredDic = new DictionaryBodyLink();
            BodyAnalysisType[] pType = new BodyAnalysisType[dic.Count];
            // Values are copied into an array so that pType[index] lines up with the key
            // enumerated at the same index.
            dic.Values.CopyTo(pType,0);
            foreach (ILink key in dic.Keys)
            {
                if (null == key.LinkedObject)
                {
                    Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None> newKey
                        = new Link<ObjectBase, LinkContainer.None, LinkContainer.None, LinkContainer.None>(this, ObjectBase.GetObjectByKey(lstKey[index]));
                    restoredDic.Add(newKey, pType[index]);
                }
                else
                {
                    restoredDic.Add(key, dic[key]);
                }
                index++;
            }
            return restoredDic;
        }
        #endregion

        #region Dictionary for Body and type
        /// <summary>
        /// Dictionary of body links whose OnDeserialize flag is true only between the serialization
        /// constructor and the OnDeserialization callback.
        /// </summary>
        [Serializable]
        private class DictionaryBodyLink : Dictionary<ILink, BodyAnalysisType>, ISerializable, IDeserializationCallback
        {

            /// <summary>
            /// Default Constructor
            /// </summary>
            public DictionaryBodyLink() : base(new LinkEqualityComparer())
            {
                OnDeserialize = false;
            }

            public DictionaryBodyLink(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
                OnDeserialize = true;
            }

            /// <summary>
            /// Clone function
            /// </summary>
            /// <returns></returns>
            public object Clone()
            {
                // Copies the entries into a new dictionary that shares the same link keys, so the
                // history snapshot does not change when the live dictionary does.
                DictionaryBodyLink dic = new DictionaryBodyLink();
                foreach(ILink key in this.Keys)
                {
                    if (ContainsKey(key))
                    {
                        dic.Add(key,this[key]);
                    }
                }
                return dic;
            }

            #region IDeserializationCallback 멤버

            public override void OnDeserialization(object sender)
            {
                // The base call fills the entries from the serialized data; only after that is the
                // flag cleared, so the setting methods work normally again.
                base.OnDeserialization(sender);
                OnDeserialize = false;
            }

            #endregion

            #region Public property
            public bool OnDeserialize
            {
                get;
                set;
            }

            #endregion

        }
        #endregion
    }
}
