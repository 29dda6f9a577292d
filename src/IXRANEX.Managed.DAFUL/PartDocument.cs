/*
 * Holds one part for analysis: a nested MassProperty child, a linked reference frame, a
 * neighbourhood search distance and the path and modes of a modal data file. Body, facet and
 * material notifications arrive through LinkRequestUpdate, which recomputes the mass properties at
 * once when no operation is open, or sets a flag that OperationEnd acts on when
 * OperationBegin/OperationEnd calls are open. Loading goes through OnDeserialization or SetData to
 * restore members, then PostOpenDocument rebuilds categories and upgrades body attributes, and
 * PostOpenDocumentAfterErrCheckEvent checks the modal file. GetData and SetData write and read a
 * max_distance attribute and a MassProperty element whose children carry XmlSerializer text.
 * Category lookups read static tables that InitializeCategoryInfo must fill before FindCategory or
 * InitialCategories are used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

using IXRANEX.Managed;
using IXRANEX.Managed.Material;
using IXRANEX.Managed.Utility;

namespace IXRANEX.Managed.DAFUL
{
    /// <summary>
    /// Document class for ScdPart.
    /// </summary>
    [Serializable]
    public class PartDocument : DocumentAnalysis
    {
        #region const

        /// <summary>
        /// type of mass property.
        /// </summary>
        public enum MassPropertyType
        {
            /// <summary>
            /// for solid
            /// </summary>
            Solid,
            /// <summary>
            /// user defined mass-property.
            /// </summary>
            User,
            /// <summary>
            /// density
            /// </summary>
            Density
        }

        #endregion

        #region static_data

        /// <summary>
        /// Maps a child type name to its category name. It is filled once by
        /// InitializeCategoryInfo; until then it is null and FindCategory cannot be called.
        /// </summary>
        private static Dictionary<string, string> dicTypeCategory;
        /// <summary>
        /// Ordered category names returned by InitialCategories. Its being non-null is also the
        /// guard that makes InitializeCategoryInfo run only once.
        /// </summary>
        private static List<string> lstCategory;

        #endregion

        #region static_property

        /// <summary>
        /// Runs once before first use of the type and resolves the configuration name from
        /// resources, so each InitializeSimParam call reuses the same text.
        /// </summary>
        static PartDocument()
        {
            SimulationConfigurationName = Resource.GetText("ID_NAME_SCPartCore");
        }

        /// <summary>
        /// Name given to the configuration that InitializeSimParam creates; set only by the static
        /// constructor.
        /// </summary>
        private static string SimulationConfigurationName
        {
            get;
            set;
        }


        #endregion

        #region data

        /// <summary>
        /// Mass property.
        /// </summary>
        private Child<MassProperty, LinkContainer.Update> m_MassProperty;
        /// <summary>
        /// Restraint information.
        /// </summary>
        private Link<IDesignFrame, LinkContainer.Update, LinkContainer.Update, LinkContainer.None> m_lnkReferenceFrame;
        /// <summary>
        /// Max-Distance at finding neighborhood boundary.
        /// </summary>
        private double m_dMaxDistance;

        /// <summary>
        /// Count of skip execution RecalcMassProp.
        /// </summary>
        [NonSerialized]
        private int m_nSkipRecalcMassProp;
        /// <summary>
        /// flag of doing judge for result of executed RecalcMassProp.
        /// </summary>
        [NonSerialized]
        private bool m_bNeedRecalcMassProp;

        #endregion

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="docCore">Analysis Document.</param>
        public PartDocument(nuint docCore)
            : base(docCore)
        {
            // Default search distance. GetData writes it as the max_distance attribute and SetData
            // requires that attribute back.
            m_dMaxDistance = 5.0;
            // Nesting depth of open operations; LinkRequestUpdate recomputes mass properties
            // immediately only while this is zero.
            m_nSkipRecalcMassProp = 0;
            m_bNeedRecalcMassProp = false;

            // The mass property child is not created here: OnPostMakeDocumentImpl creates it for a
            // new document and OnDeserialization for a loaded one. MassPropertyInfo cannot be read
            // until one of them has run.
            m_lnkReferenceFrame = new Link<IDesignFrame, LinkContainer.Update, LinkContainer.Update, LinkContainer.None>(this);
        }
        #endregion

        #region IntfPck

        /// <summary>
        /// Mass property.
        /// </summary>
        /// <value>Mass-property.</value>
        public MassProperty MassPropertyInfo
        {
            get
            {
                // Returns the MassProperty held by the child wrapper; assigning through the setter
                // replaces the wrapper's object, not the wrapper.
                return m_MassProperty.Object;
            }
            set
            {
                m_MassProperty.Object = value;
            }
        }

        /// <summary>
        /// ReferenceFrame
        /// for History
        /// </summary>
        [XmlIgnore]
        public IDesignFrame ReferenceFrame
        {
            get
            {
                return m_lnkReferenceFrame.Object;
            }

            set
            {
                // The change is reported to history before the link is reassigned, under the name
                // "_ReferenceFrame", which both this setter and the serialization setter use.
                IXRANEX.Managed.History.DocumentLinkChildModifiedEvent.DocumentLinkChildModified(this, this, "_ReferenceFrame");
                m_lnkReferenceFrame.Object = value;
            }
        }

        /// <summary>
        /// Restraint (Internal)
        /// for Serialization
        /// </summary>
        [XmlElement("ReferenceFrame", typeof(Linker<IDesignFrame>))]
        public Linker<IDesignFrame> _ReferenceFrame
        {
            get
            {
                // The getter exposes the link itself so XmlSerializer writes it as a Linker
                // element; the setter copies only the target object, so this document keeps its
                // own link instance.
                return this.m_lnkReferenceFrame;
            }
            set
            {
                IXRANEX.Managed.History.DocumentLinkChildModifiedEvent.DocumentLinkChildModified(this, this, "_ReferenceFrame");
                m_lnkReferenceFrame.Object = value.Object;
            }
        }

        /// <summary>
        /// Max-distance at finding neighborhood boundary.
        /// </summary>
        /// <value>Max distance.</value>
        public double MaxDistance
        {
            get
            {
                return m_dMaxDistance;
            }
            set
            {
                m_dMaxDistance = value;
            }
        }
        /// <summary>
        /// Modal data kept with the part; the private setter means callers change it only through
        /// SetModes, which reports to history first.
        /// </summary>
        [XmlArray("Modes")]
        [XmlArrayItem("Mode")]
        public ModeForMFModal[] Modes { get; private set; }
        /// <summary>
        /// May be relative; PostOpenDocumentAfterErrCheckEvent resolves it against the document's
        /// directory. Changed only through SetDFMFFilePath.
        /// </summary>
        public string DFMFFilePath { get; private set; }
        [XmlIgnore]
        private DateTime _LastModifiedTimeToDFMFFile { get; set; }

        /// <summary>
        /// String form of the modification time used for serialization; the getter uses the "o"
        /// round-trip format, so fractional seconds and the DateTime kind survive a write and read.
        /// </summary>
        public string LastModifiedTimeToDFMFFile {
            get{
                return _LastModifiedTimeToDFMFFile.ToString("o");
            }
            set{
                IXRANEX.Managed.History.DocumentSimpleValueModifiedEvent<DateTime>.DocumentSimpleValueModified(this ,this, "_LastModifiedTimeToDFMFFile");
                // The history event names the private DateTime property, not this string wrapper.
                // A string that DateTime.Parse cannot read throws FormatException.
                _LastModifiedTimeToDFMFFile = DateTime.Parse(value);
            }
        }
        #endregion

        #region Document
        /// <summary>
        /// Operation Begin
        /// </summary>
        public override void OperationBegin()
        {
            // Each begin raises the depth by one, so nested operations stack, and clears the
            // pending-recompute flag so only changes made from this point are acted on.
            ++m_nSkipRecalcMassProp;
            m_bNeedRecalcMassProp = false;

            return;
        }

        /// <summary>
        /// Operation End
        /// </summary>
        public override void OperationEnd()
        {
            // The depth is lowered first. If any notification since the latest begin set the flag,
            // the recompute runs through CADOperation at whatever depth this end leaves. The flag
            // is not cleared here; the next OperationBegin clears it.
            --m_nSkipRecalcMassProp;
            if (m_bNeedRecalcMassProp == true)
            {
                if (null != this.MassPropertyInfo)
                {
                    CADOperation.RecalcMassProp(this.MassPropertyInfo);
                }
            }
            return;
        }
        /// <summary>
        /// History 機構向け処理
        /// </summary>
        protected override void RegisterAddon()
        {
            // The base add-ons are registered first; the mass-recalculation add-on is added only
            // when a history manager exists.
            base.RegisterAddon();
            IXRANEX.Managed.History.IHistorySupport hisSupport = this;
            if (null != hisSupport.HistoryManager)
            {
                hisSupport.HistoryManager.RegisterAddon(new IXRANEX.Managed.DAFUL.History.RecalcMassAddon());
            }
        }
        /// <summary>
        /// 読み込み後の処理
        /// </summary>
        public override void PostOpenDocument()
        {
            // The base load steps run first, so the category table is filled before the steps
            // below reorder and repair it.
            base.PostOpenDocument();           
            //Bug101238対応
            if (m_dicCategory.ContainsKey("ContactGeometry") == true)
            {
                // The table is rebuilt by copying every entry, clearing it and re-adding the
                // entries in the copy's enumeration order. This lets a new key be placed at a
                // chosen position. For example, Body, Region, ContactGeometry, Force with a
                // non-empty ContactGeometry list becomes Body, Region (holding the former
                // ContactGeometry list), Force.
                var copyOfCategory = new Dictionary<string, LinkedList<IXRANEX.Managed.Child<IXRANEX.Managed.ObjectBase, IXRANEX.Managed.LinkContainer.Update>>>();
                foreach (string str in m_dicCategory.Keys)
                {
                    copyOfCategory.Add(str , m_dicCategory[str]);
                }
                m_dicCategory.Clear();
                // The old ContactGeometry list moves under "Region", inserted right after "Body".
                // Any earlier Region list is dropped in favour of it.
                var geomList = copyOfCategory["ContactGeometry"];
                if ( geomList.Count > 0 )
                {
                    copyOfCategory.Remove("ContactGeometry");
                    copyOfCategory.Remove("Region");
                    foreach ( string str in copyOfCategory.Keys )
                    {
                        m_dicCategory.Add(str , copyOfCategory[str]);
                        if (str == "Body")
                        {
                            m_dicCategory.Add("Region", geomList);
                        }
                    }
                }
                else
                {
                    // With no contact geometry only the empty key is dropped, and an existing
                    // Region list is kept as it was.
                    copyOfCategory.Remove("ContactGeometry");
                    foreach ( string str in copyOfCategory.Keys )
                    {
                        m_dicCategory.Add(str, copyOfCategory[str]);
                    }
                }
            }
            //Bug 626099
            //保存前に"MeshFreeElement"があると、読み込み時（古いバージョンのcdmファイル）に内部例外でクラッシュする。
            if (m_dicCategory.ContainsKey("FEConstraint") == true)
            {
                // Same copy-and-rebuild approach as above. Here the FEConstraint and Force lists
                // are merged into one list stored under "MeshFreeElement" at the position Force
                // held. Any earlier MeshFreeElement list and the FEConstraint and Force keys are
                // discarded. A "Force" category must exist, or the lookup below throws
                // KeyNotFoundException.
                var copyOfCategory = new Dictionary<string, LinkedList<IXRANEX.Managed.Child<IXRANEX.Managed.ObjectBase, IXRANEX.Managed.LinkContainer.Update>>>();
                foreach (string str in m_dicCategory.Keys)
                {
                    copyOfCategory.Add(str, m_dicCategory[str]);
                }
                m_dicCategory.Clear();


                LinkedList<Child<ObjectBase, LinkContainer.Update>> lstFEConst = copyOfCategory["FEConstraint"];
                LinkedList<Child<ObjectBase, LinkContainer.Update>> lnkForce = copyOfCategory["Force"];
                LinkedList<Child<ObjectBase, LinkContainer.Update>> buf = new LinkedList<Child<ObjectBase, LinkContainer.Update>>();

                foreach ( var constr in lstFEConst )
                {
                    // Constraints go first, then forces. For example, FEConstraint [a] and Force
                    // [b, c] give MeshFreeElement [a, b, c].
                    buf.AddLast(constr);
                }

                foreach ( var force in lnkForce )
                {
                    buf.AddLast(force);
                }

                copyOfCategory.Remove("FEConstraint");
                copyOfCategory.Remove("MeshFreeElement");
                foreach (string str in copyOfCategory.Keys)
                {
                    if (str.Equals("Force")){
                        m_dicCategory.Add("MeshFreeElement", buf);
                    }
                    else{
                        m_dicCategory.Add(str, copyOfCategory[str]);                    
                    }
                }
            }
            // Only when the document lacks a default material: CAD bodies with no material get the
            // default one. Every CAD body in this branch, with or without a material, is marked
            // uneditable.
            if (IsExistDefaultMaterial() == false)
            {
                IMaterial material = this.GetDefaultMaterial();
                foreach (ObjectBase objBody in this["Body"])
                {
                    if (objBody is IXRANEX.Managed.CAD.Body)
                    {
                        var body = objBody as IXRANEX.Managed.CAD.Body;
                        if (body.Material == null)
                        {
                            body.Material = material;
                        }
                        body.Builder.AddUneditableAttribute();
                    }
                }
            }

            {
                // Create Message when locktype mesh free entries are deleted.
                //Bug 626099 identical procedure have been made. for FEConstraint and Force
                if (m_dicCategory.ContainsKey("MeshFreeElement") == true)
                {
                    // Collects the names of the obsolete entries it destroys as "A, B, ". Entries
                    // that are obsolete but unnamed are still destroyed but not listed.
                    string entityName = string.Empty;
                    foreach (ObjectBase load in this["MeshFreeElement"])
                    {
                        if (load is IXRANEX.Managed.IObsolete)
                        {
                            var obj = load as IXRANEX.Managed.INamed;
                            if (obj != null)
                            {
                                entityName = entityName + obj.Name + ", ";
                            }
                            load.DestroyObject();
                        }
                    }

                    // The last two characters (the trailing ", ") are cut off, so "A, B, " becomes
                    // "A, B". When no named entry was removed, no load message is set.
                    if (string.IsNullOrEmpty(entityName) == false)
                    {
                        // Get Message definition
                        this.MessageWhenLoad = string.Format(Resource.GetText("ID_MSG_DeleteMeshFreeEntity"),
                            entityName.Substring(0, entityName.Length - 2));
                    }
                }


                // Attribute に変更があるものに対して個別の処理
                foreach (var objBody in this["Body"])
                {
                    // Only objects that carry attributes are upgraded; the rest of the Body
                    // category is passed over.
                    var attribBase = objBody as IXRANEX.Managed.IAttributeContainer;
                    if (attribBase != null)
                    {
                        // DFG Option 設定
                        if (attribBase.Attributes.ContainsKey("DFGOption") == true)
                        {
                            // An existing DFGOption attribute rewrites itself onto its container
                            // through Replace.
                            AttributeDFGOption attrib = attribBase.Attributes["DFGOption"] as AttributeDFGOption;
                            attrib.Replace(attribBase);
                        }
                        if (attribBase.Attributes.ContainsKey("MeshFreeBody") == true)
                        {
                            //DefaultValueのみ、書き換えなければならない。AttributeDFGMeshFreeBody.MeshFreeShapeFunctionTypeNameAttribute
                            IXRANEX.Managed.AttributeBase attrib = attribBase.Attributes["MeshFreeBody"];
                            // A MeshFreeBody attribute reruns its post-deserialization step to
                            // refresh its default values.
                            attrib.OnDeserializationAttribute();
                        }
                        if (attribBase.Attributes.ContainsKey("GeometryRepresentation") && objBody is IXRANEX.Managed.CAD.Body)
                        {
                            // The display XML is taken from a copy of the representation before
                            // SetDefaultValue changes that copy. The mesh XML is taken afterwards,
                            // so the two strings differ. Both go to the body, then
                            // UpdateBody(true) regenerates its geometry.
                            AttributeGeometryRepresentation arFaRe = (attribBase.Attributes["GeometryRepresentation"]) as AttributeGeometryRepresentation;

                            AttributeFacetRefinementBase facetRefinement = null;
                            IXRANEX.Managed.AttributeFacetRefinementBase.Copy(arFaRe, ref facetRefinement);
                            string displayXml = IXRANEX.Managed.AttributeFacetRefinementBase.GetXml(facetRefinement);

                            //meshAttr
                            facetRefinement.SetDefaultValue(null);
                            string meshXml = IXRANEX.Managed.AttributeFacetRefinementBase.GetXml(facetRefinement);
                            //displayのmeshAttributeTagにDefaultValueのXMLにある<MESH_ATTR>を記述する。
                            (objBody as IXRANEX.Managed.CAD.Body).SetGeometryRepresentation(displayXml, meshXml, false);
                            //形状更新を呼ぶ
                            (objBody as IXRANEX.Managed.CAD.Body).UpdateBody(true);
                        }
                        // A stored "Volume" attribute is removed from every body that carries one.
                        if (attribBase.Attributes.ContainsKey("Volume") == true)
                        {
                            attribBase.Attributes.Remove("Volume");
                        }

                    }
                }


            }



        }
        /// <summary>
        /// イベント発行後の読み込み後の処理
        /// </summary>
        public override void PostOpenDocumentAfterErrCheckEvent()
        {
            // The file check runs only after the base error-check event and only when a modal file
            // path is set.
            base.PostOpenDocumentAfterErrCheckEvent();


            if (string.IsNullOrEmpty(this.DFMFFilePath))
            {
                return;
            }
            // A relative path is resolved against the folder of the document file.
            string absoluteDFMFFilePath = IXRANEX.Managed.Utility.Path.GetAbsolutePath(this.DFMFFilePath,
                System.IO.Path.GetDirectoryName(this.FilePath));
            // A missing file only produces a warning box; the stored path is kept unchanged.
            if (File.Exists(absoluteDFMFFilePath) == false)
            {
                string message = string.Format(Resource.GetText("ID_ERR_FileNotExist"), absoluteDFMFFilePath);
                MessageBox.Show(message, Resource.GetText("ID_CAPTION_WARNING"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Reports to history under "Modes" before storing the caller's array reference as given.
        /// </summary>
        public void SetModes(ModeForMFModal[] arModes)
        {
            IXRANEX.Managed.History.DocumentSimpleValueModifiedEvent<ModeForMFModal[]>.DocumentSimpleValueModified(this, this, "Modes");
            this.Modes = arModes;
        }
        /// <summary>
        /// Reports to history under "DFMFFilePath" before storing the path; an empty value later
        /// skips the file check.
        /// </summary>
        public void SetDFMFFilePath(string strDFMFFilePath)
        {
            IXRANEX.Managed.History.DocumentSimpleValueModifiedEvent<string>.DocumentSimpleValueModified(this, this, "DFMFFilePath");
            this.DFMFFilePath = strDFMFFilePath;
        }
        #endregion

        #region class_method

        /// <summary>
        /// Execute after binary deserialize
        /// </summary>
        /// <param name="sender">object class(not use)</param>
        protected override void OnDeserialization(object sender)
        {
            // Restores members absent from binary data after the base has deserialized. Any
            // exception is written to trace and not rethrown.
            try
            {
                base.OnDeserialization(sender);

                if (m_MassProperty == null)
                {
                    // A missing mass property is created with default values scaled by the
                    // document's conversion factor.
                    m_MassProperty = new Child<MassProperty, LinkContainer.Update>(this, new MassProperty(InitialConvertFactor));
                }

                if (m_lnkReferenceFrame == null)
                {
                    m_lnkReferenceFrame = new Link<IDesignFrame, LinkContainer.Update, LinkContainer.Update, LinkContainer.None>(this);
                }
                // Gravity is hidden for part documents, as in OnPostMakeDocumentImpl.
                Gravity.Hide = true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }

            return;
        }

        protected override void OnPostMakeDocumentImpl(DocCreateAnalysisInfo info)
        {
            // Path for a newly made document: it creates the mass property child with
            // factor-scaled defaults and hides and redraws gravity.
            base.OnPostMakeDocumentImpl(info);

            m_MassProperty = new Child<MassProperty, LinkContainer.Update>(this, new MassProperty(InitialConvertFactor));

            Gravity.Hide = true;
            Gravity.ReDraw();

        }
        /// <summary>
        /// Initialize of simulation config.
        /// </summary>
        protected override void InitializeSimParam()
        {
            // One linear static configuration is created, added, and made the active one.
            Managed.Simulation.Configuration scPartConfig = new Managed.Simulation.Configuration();

            scPartConfig.InitializeConfig(SimulationConfigurationName);
            scPartConfig.TypeOfSimulation = Managed.Simulation.Configuration.Simulation.LinearStatic;

            this.AddConfiguration(scPartConfig);
            this.ActiveSimulationConfiguration = scPartConfig;

        }

        /// <summary>
        /// Create instance of assembly.
        /// </summary>
        /// <returns>Instance of assembly.</returns>
        protected override Assembly CreateAssemblyImpl()
        {
            // Instance creation of PartAssembly.
            return new PartAssembly(this);
        }

        /// <summary>
        /// Get category from "VMIfScdModel.[3DType_Abbreviation]category.txt"
        /// </summary>
        /// <param name="strType">type at child</param>
        /// <returns>Found category string or null.</returns>
        public override string FindCategory(string strType)
        {
            // Returns null for a type with no entry instead of throwing.
            if (dicTypeCategory.ContainsKey(strType) == false)
            {
                return null;
            }

            return dicTypeCategory[strType];
        }
        /// <summary>
        /// Only the first call loads anything; later calls return at once, even with a different
        /// category file name.
        /// </summary>
        public static void InitializeCategoryInfo(string strCategoryName)
        {
            if (lstCategory != null)
            {
                return;
            }

            // ===============================================
            // カテゴリーの初期化
            lstCategory = new List<string>();
            // Both tables are allocated before loading, so the load fills them in place.
            dicTypeCategory = new Dictionary<string, string>();

            // Scdカテゴリ管理ファイルの読み込み
            Document3D.LoadCategoryInfoFromFile(strCategoryName,dicTypeCategory,lstCategory);
        }
        /// <summary>
        /// 指定したオブジェクトの名称を取得する。Bug414158対応。
        /// </summary>
        /// <param name="obUnnamed">HistoryObjectNameの値。</param>
        /// <returns>オブジェクトの名称。</returns>
        public override string GetUnnamedObjectName(object obUnnamed)
        {
            // Order of lookup: a topology object gives its own name, then a body's non-empty
            // NameAttribute; anything else falls back to the base naming.
            CAD.Topology cadObj = obUnnamed as CAD.Topology;
            if (cadObj != null)
            {
                return cadObj.GetName();
            }

            if (obUnnamed is CAD.Body)
            {
                var bodyObj = obUnnamed as CAD.Body;
                if (string.IsNullOrEmpty(bodyObj.NameAttribute) == false)
                {
                    return bodyObj.NameAttribute;
                }
            }

            return base.GetUnnamedObjectName(obUnnamed);
        }

        /// <summary>
        /// Document class method of "Add". Override specified only.
        /// </summary>
        /// <param name="obj">inserted object</param>
        public override void Add(ObjectBase obj)
        {
            // The base adds the object before the history event is raised with its key.
            base.Add(obj);
            IXRANEX.Managed.DAFUL.History.AddBodyToPartEvent.AddBodyToPart(this, obj.Key);

            // 部品Propertyが追加されたら、アセンブリをアップデートする。
            if ((obj is PartSetFace) || (obj is PartMarker) || (obj is PartSetCurveForEdges) || (obj is PartSetCurveForImport))
            {
                // Set faces, markers and both set-curve types send an UpdateNavigator notification
                // through LinkRequestUpdate; that method acts only on set faces and markers.
                this.LinkRequestUpdate(obj, new LinkEventArgs(NotifyReason.UpdateNavigator));
            }
        }

        /// <summary>
        /// Calculate bounding box.
        /// </summary>
        /// <param name="designFrame">Design frame.</param>
        /// <param name="arResult">The bounding box for X, Y, Z direction.</param>
        public void CalcBoundingBox(IDesignFrame designFrame, ref double[] arResult)
        {
            // Only the first entry in the Body category is measured. If that entry is not a CAD
            // body, or the category is empty, the method returns and arResult is left unchanged.
            // arResult must hold at least three elements.
            CAD.Body bodyObj = null;
            foreach (ObjectBase bodyObjBase in this["Body"])
            {
                bodyObj = bodyObjBase as CAD.Body;
                break;
            }

            if (bodyObj == null)
            {
                return;
            }

            // Initialize inverse matrix.
            TMatrix inverse = new TMatrix();

            // Initialize box vector.
            Vector arBoxMin = new Vector();
            // The frame is chosen in this order: the designFrame argument, then ReferenceFrame,
            // then the identity matrix of a default TMatrix.
            Vector arBoxMax = new Vector();

            // Calculate bounding box of body.
            if (designFrame != null)
            {
                //ユーザー座標系
                DesignFrame udDesignFrame = designFrame as DesignFrame;
                bodyObj.GetBoundingBox(udDesignFrame.Transformation.TransformationMatrix, ref arBoxMin, ref arBoxMax);
            }
            else if (this.ReferenceFrame == null)
            {
                // Calculate bounding box using Identity Matrix if ReferenceFrame is not setted.
                bodyObj.GetBoundingBox(inverse, ref arBoxMin, ref arBoxMax);
            }
            else
            {
                DesignFrame df = (this.ReferenceFrame as DesignFrame);
                // Calculate bounding box using ReferenceFrame Matrix if ReferenceFrame is setted.
                bodyObj.GetBoundingBox(df.Transformation.TransformationMatrix, ref arBoxMin, ref arBoxMax);
            }

            // Extents are absolute differences. For example, min (-2, 0, 1) and max (3, 4, 1) give
            // 5, 4 and 0.
            arResult[0] = Math.Abs(arBoxMax.X - arBoxMin.X);
            arResult[1] = Math.Abs(arBoxMax.Y - arBoxMin.Y);
            arResult[2] = Math.Abs(arBoxMax.Z - arBoxMin.Z);

        }

        protected override List<string> InitialCategories
        {
            // The shared static list, which stays null until InitializeCategoryInfo has run.
            get { return lstCategory; }
        }

        protected override void ImportCADBody(Managed.CAD.BuilderImport[] arBuild)
        {
            // Each imported builder becomes a body initialised with the document's conversion
            // factor. It is added before its name is set, so the history event and Add's other
            // steps see the body without its name.
            List<CAD.Body> cadList = new List<CAD.Body>();

            foreach (CAD.BuilderImport build in arBuild)
            {
                CAD.Body body = new CAD.Body(build);

                body.Initialize(this.InitialConvertFactor);

                this.Add(body);

                // The builder's name is copied onto the body after it is added.
                body.NameAttribute = build.NameAttribute;

                cadList.Add(body);
            }

            // The CAD kernel session is updated once after all bodies are added, and only when a
            // session is running.
            if (CAD.Kernel.DoingSession() == true)
            {
                CAD.Kernel.UpdateSession();
            }

            foreach (CAD.Body body in cadList)
            {
                // Every imported body gets the default material, replacing any it had; the default
                // is looked up again for each body.
                IMaterial mat = GetDefaultMaterial();
                body.Material = mat;
            }
        }

        public override void ReplaceCADBody(Managed.CAD.BuilderImport[] arBuilder)
        {
            // Replacement info is computed once from the builders and applied to every CAD body
            // before the base replacement runs.
            List<CAD.Body.ReplaceCADInfo> replaceable = GetReplaceableInfo(arBuilder);
            foreach (ObjectBase obj in this["Body"])
            {
                if (obj is CAD.Body)
                {
                    CAD.Body body = obj as CAD.Body;
                    body.ReplaceCAD(replaceable);
                }
            }

            base.ReplaceCADBody(arBuilder);
        }

        /// <summary>
        /// Get name attribute included body.
        /// </summary>
        /// <param name="lstName">name attribute.</param>
        public override void GetCADBodyNameAttribute(ref List<string> lstName)
        {
            // Each CAD body appends its geometry names to lstName, prefixed with the body's full
            // name and the name separator.
            foreach (ObjectBase cadObj in this["Body"])
            {
                if (cadObj is CAD.Body)
                {
                    (cadObj as CAD.Body).GetCADGeomNameAttribute(INamedImpl.GetFullName(cadObj) + INamedImpl.NameSeperator, ref lstName);
                }
            }
        }

        public override string GetSimulationConfigurationType()
        {
            // The signature string comes from the resources.
            return Properties.Resources.SIG_SCPart;
        }
        #endregion

        #region AbstractXmlSerializer

        /// <summary>
        /// A null writer is skipped silently, while a missing owner document later throws.
        /// </summary>
        public override void GetData(XmlNode writer)
        {

            if (null == writer)
            {
                return;
            }
            // The skip-gravity flag is set before the base writes its data, as SetData does before
            // reading.
            this.m_bSkipGravity = true;
            base.GetData(writer);

            // This check follows base.GetData. An XmlDocument passed as writer has no owner
            // document, so writer must be a node inside a document.
            if (null == writer.OwnerDocument)
            {
                throw new Exception(Resource.GetText("ID_MSG_OwnerDocumentIsNull"));
            }


            // Invariant culture keeps the decimal point fixed, so 5.5 is always written as "5.5"
            // and SetData can parse it back.
            XmlAttribute atrMaxDistance = writer.OwnerDocument.CreateAttribute("max_distance");
            atrMaxDistance.Value = this.MaxDistance.ToString(CultureInfo.InvariantCulture);
            writer.Attributes.Append(atrMaxDistance);

            // Child order is Density, Mass, Ixx, Iyy, Izz, Ixy, Izx, Iyz, MassCenter, then
            // SolidPropertyType. MomentOfInertia indices 3, 4 and 5 map to Ixy, Izx and Iyz, and
            // SetData reads them back by these names.
            XmlElement eleMassPropertyInfo = writer.OwnerDocument.CreateElement("MassProperty");
            WriteInfo(eleMassPropertyInfo, "Density", this.MassPropertyInfo.Density);
            WriteInfo(eleMassPropertyInfo, "Mass", this.MassPropertyInfo.Mass);
            WriteInfo(eleMassPropertyInfo, "Ixx", this.MassPropertyInfo.MomentOfInertia[0]);
            WriteInfo(eleMassPropertyInfo, "Iyy", this.MassPropertyInfo.MomentOfInertia[1]);
            WriteInfo(eleMassPropertyInfo, "Izz", this.MassPropertyInfo.MomentOfInertia[2]);
            WriteInfo(eleMassPropertyInfo, "Ixy", this.MassPropertyInfo.MomentOfInertia[3]);
            WriteInfo(eleMassPropertyInfo, "Izx", this.MassPropertyInfo.MomentOfInertia[4]);
            WriteInfo(eleMassPropertyInfo, "Iyz", this.MassPropertyInfo.MomentOfInertia[5]);
            WriteInfo(eleMassPropertyInfo, "MassCenter", this.MassPropertyInfo.MassCenter);
            XmlElement eleMassPropType = writer.OwnerDocument.CreateElement("SolidPropertyType");
            // The enum is written by name, for example "Solid", which Enum.Parse in SetData turns
            // back into a value.
            eleMassPropType.InnerText = this.MassPropertyInfo.SolidPropertyType.ToString();
            eleMassPropertyInfo.AppendChild(eleMassPropType);

            writer.AppendChild(eleMassPropertyInfo);

        }

        /// <summary>
        /// Serializes obj by its runtime type into a StringWriter and stores the whole XML text,
        /// declaration included, as the element's escaped inner text. SetData's comparison depends
        /// on producing this same text again. Null arguments or a node outside a document throw.
        /// </summary>
        private void WriteInfo(XmlNode writer, string strElementName, object obj)
        {
            if (null == writer)
            {
                throw new Exception("Writer object is null.");
            }

            if (null == strElementName)
            {
                throw new Exception(Resource.GetText("ID_MSG_ElementNameIsNull"));
            }
            if (null == obj)
            {
                throw new Exception(Resource.GetText("ID_MSG_ObjectIsNull"));
            }

            if (null == writer.OwnerDocument)
            {
                throw new Exception(Resource.GetText("ID_MSG_OwnerDocumentIsNull"));
            }

            XmlElement eleSolid = writer.OwnerDocument.CreateElement(strElementName);

            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            TextWriter textWriter = new StringWriter();
            serializer.Serialize(textWriter, obj);

            eleSolid.InnerText = textWriter.ToString();
            writer.AppendChild(eleSolid);
        }

        /// <summary>
        /// Mirrors GetData: the flag is set and base data is read first, then every required
        /// attribute or node must exist, or an exception with a resource message is thrown.
        /// </summary>
        public override void SetData(XmlNode reader)
        {
            this.m_bSkipGravity = true;
            base.SetData(reader);

            // The max_distance attribute is required. Any parse failure is replaced by a generic
            // "not a number" exception.
            XmlAttribute attribMaxDistance = reader.Attributes["max_distance"];
            if (null == attribMaxDistance)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlAttributeOfMaxDistanceIsNull"));
            }
            string strMaxDistance = attribMaxDistance.Value;
            double maxDistance = 0.0;
            try
            {
                maxDistance = System.Convert.ToDouble(strMaxDistance, CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new Exception(Resource.GetText("ID_MSG_MaxDistanceIsNotNumber"));
            }

            this.MaxDistance = maxDistance;

            // All mass values are read as serialized text first; nothing is assigned until every
            // required node has been found.
            XmlNode nodeMassProperty = reader.SelectSingleNode("MassProperty");
            if (null == nodeMassProperty)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfMassPropertyIsNull"));
            }

            string strMassPropertyValue = string.Empty;
            string strMomentOfInertiaValueXx = string.Empty;
            string strMomentOfInertiaValueYy = string.Empty;
            string strMomentOfInertiaValueZz = string.Empty;
            string strMomentOfInertiaValueXy = string.Empty;
            string strMomentOfInertiaValueZx = string.Empty;
            string strMomentOfInertiaValueYz = string.Empty;
            string strMassCenterValue = string.Empty;
            string strDensityValue = string.Empty;
            string strMassPropType = string.Empty;

            XmlNode nodeDensity = nodeMassProperty.SelectSingleNode("Density");
            if (null == nodeDensity)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfDensityIsNull"));
            }
            strDensityValue = nodeDensity.InnerText;

            XmlNode nodeMass = nodeMassProperty.SelectSingleNode("Mass");
            if (null == nodeMass)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfMassIsNull"));
            }
            strMassPropertyValue = nodeMass.InnerText;

            XmlNode nodeIxx = nodeMassProperty.SelectSingleNode("Ixx");
            if (null == nodeIxx)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfIxxIsNull"));
            }
            strMomentOfInertiaValueXx = nodeIxx.InnerText;

            XmlNode nodeIyy = nodeMassProperty.SelectSingleNode("Iyy");
            if (null == nodeIyy)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfIyyIsNull"));
            }
            strMomentOfInertiaValueYy = nodeIyy.InnerText;

            XmlNode nodeIzz = nodeMassProperty.SelectSingleNode("Izz");
            if (null == nodeIzz)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfIzzIsNull"));
            }
            strMomentOfInertiaValueZz = nodeIzz.InnerText;

            XmlNode nodeIxy = nodeMassProperty.SelectSingleNode("Ixy");
            if (null == nodeIxy)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfIxyIsNull"));
            }
            strMomentOfInertiaValueXy = nodeIxy.InnerText;

            XmlNode nodeIzx = nodeMassProperty.SelectSingleNode("Izx");
            if (null == nodeIzx)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfIzxIsNull"));
            }
            strMomentOfInertiaValueZx = nodeIzx.InnerText;

            XmlNode nodeIyz = nodeMassProperty.SelectSingleNode("Iyz");
            if (null == nodeIyz)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfIyzIsNull"));
            }
            strMomentOfInertiaValueYz = nodeIyz.InnerText;

            XmlNode nodeMassCenter = nodeMassProperty.SelectSingleNode("MassCenter");
            if (null == nodeMassCenter)
            {
                throw new Exception(Resource.GetText("ID_MSG_XmlNodeOfMassCenterIsNull"));
            }

            // Text before the first '<' is cut off so only the XML remains. If the text has no
            // '<', IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
            string strMassCenter = nodeMassCenter.InnerText;

            int pos = strMassCenter.IndexOf("<");

            strMassCenterValue = strMassCenter.Substring(pos);


            // The enum name is kept as text and parsed only after the values above have been
            // applied.
            XmlNode nodeSolidPropertyType = nodeMassProperty.SelectSingleNode("SolidPropertyType");
            strMassPropType = nodeSolidPropertyType.InnerText;

            // A value is re-created only when the current object, serialized the same way as
            // GetData, gives text different from the stored text. Equal text means no setter runs
            // and no link update is triggered.
            if (this.Equals(this.MassPropertyInfo.Density, strDensityValue) == false)
            {
                XmlSerializer srlzMassValue = new XmlSerializer(typeof(IXRANEX.Managed.Variable));

                TextReader rdrMassValue = new StringReader(strDensityValue);

                this.MassPropertyInfo.Density = srlzMassValue.Deserialize(rdrMassValue) as IXRANEX.Managed.Variable;
            }

            if (!this.Equals(this.MassPropertyInfo.Mass, strMassPropertyValue))
            {
                XmlSerializer srlzMassValue = new XmlSerializer(typeof(IXRANEX.Managed.Variable));

                TextReader rdrMassValue = new StringReader(strMassPropertyValue);

                this.MassPropertyInfo.Mass = srlzMassValue.Deserialize(rdrMassValue) as IXRANEX.Managed.Variable;
            }

            // If any of the six moments differs, all six are rebuilt from their text and assigned
            // together through the array setter.
            if (!this.Equals(this.MassPropertyInfo.MomentOfInertia[0], strMomentOfInertiaValueXx) ||
                !this.Equals(this.MassPropertyInfo.MomentOfInertia[1], strMomentOfInertiaValueYy) ||
                !this.Equals(this.MassPropertyInfo.MomentOfInertia[2], strMomentOfInertiaValueZz) ||
                !this.Equals(this.MassPropertyInfo.MomentOfInertia[3], strMomentOfInertiaValueXy) ||
                !this.Equals(this.MassPropertyInfo.MomentOfInertia[4], strMomentOfInertiaValueZx) ||
                !this.Equals(this.MassPropertyInfo.MomentOfInertia[5], strMomentOfInertiaValueYz))
            {
                XmlSerializer srlzMomentOfInertia = new XmlSerializer(typeof(IXRANEX.Managed.Variable));

                TextReader rdrMomentOfInertia = null;

                // Slots follow the GetData order: Ixx, Iyy, Izz, Ixy, Izx, Iyz.
                Variable[] arVariable = new Variable[6];

                rdrMomentOfInertia = new StringReader(strMomentOfInertiaValueXx);
                arVariable[0] = srlzMomentOfInertia.Deserialize(rdrMomentOfInertia) as IXRANEX.Managed.Variable;

                rdrMomentOfInertia = new StringReader(strMomentOfInertiaValueYy);
                arVariable[1] = srlzMomentOfInertia.Deserialize(rdrMomentOfInertia) as IXRANEX.Managed.Variable;

                rdrMomentOfInertia = new StringReader(strMomentOfInertiaValueZz);
                arVariable[2] = srlzMomentOfInertia.Deserialize(rdrMomentOfInertia) as IXRANEX.Managed.Variable;

                rdrMomentOfInertia = new StringReader(strMomentOfInertiaValueXy);
                arVariable[3] = srlzMomentOfInertia.Deserialize(rdrMomentOfInertia) as IXRANEX.Managed.Variable;

                rdrMomentOfInertia = new StringReader(strMomentOfInertiaValueZx);
                arVariable[4] = srlzMomentOfInertia.Deserialize(rdrMomentOfInertia) as IXRANEX.Managed.Variable;

                rdrMomentOfInertia = new StringReader(strMomentOfInertiaValueYz);
                arVariable[5] = srlzMomentOfInertia.Deserialize(rdrMomentOfInertia) as IXRANEX.Managed.Variable;

                this.MassPropertyInfo.MomentOfInertia = arVariable;
            }

            if (!this.Equals(this.MassPropertyInfo.MassCenter, strMassCenterValue))
            {
                // The document's resolver is set to null so loading the snippet does not fetch
                // external resources.
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;

                document.LoadXml(strMassCenterValue);

                // The concrete transform type is read from the root element's "type" attribute. If
                // it lacks the assembly name it is qualified with ",VMAppCore", so "A.B" becomes
                // "A.B,VMAppCore" before Type.GetType resolves it.
                string strType = document.DocumentElement.Attributes.GetNamedItem("type").Value;

                if (!strType.Contains("VMAppCore"))
                {
                    strType = strType + ",VMAppCore";
                }

                System.Type massCenterType = System.Type.GetType(strType);
                // A type that does not resolve, or does not derive from TransformBase, is rejected
                // before any serializer is built for it.
                if (massCenterType == null || typeof(IXRANEX.Managed.TransformBase).IsAssignableFrom(massCenterType) == false)
                {
                    throw new Exception("MassCenter type is not a TransformBase: " + strType);
                }

                XmlSerializer srlzMassCenter = new XmlSerializer(massCenterType);

                TextReader rdrMassCenter = new StringReader(strMassCenterValue);

                this.MassPropertyInfo.MassCenter = srlzMassCenter.Deserialize(rdrMassCenter) as IXRANEX.Managed.TransformBase;
            }

            // Enum.Parse is case-sensitive here and throws ArgumentException for a name outside
            // Solid, User and Density.
            MassPropertyType enSolidType = (MassPropertyType)Enum.Parse(typeof(MassPropertyType), strMassPropType);

            this.MassPropertyInfo.SolidPropertyType = enSolidType;

            // ここで呼ばないと、MassPropertyInfoとしての値が代入されない。
            this.MassPropertyInfo.RecalcMassProp();

            // Every linked assembly must exist with an owner; each owner then gets an UpdateView
            // notification so views showing this part redraw.
            if (null == m_lstAssem)
            {
                throw new Exception(Resource.GetText("ID_MSG_AssemblyLinkListIsNull"));
            }

            // 付記情報 遅延描画のこと
            foreach (Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None> lnkAsm in m_lstAssem)
            {
                if (null == lnkAsm)
                {
                    throw new Exception(Resource.GetText("ID_MSG_AssemblyLinkIsNull"));
                }

                if (null == lnkAsm.Object)
                {
                    throw new Exception(Resource.GetText("ID_MSG_AssemblyIsNull"));
                }

                if (null == lnkAsm.Object.Owner)
                {
                    throw new Exception(Resource.GetText("ID_MSG_OwnerOfAssemblyIsNull"));
                }

                // The notification goes to the assembly's owner, not to the assembly.
                lnkAsm.Object.Owner.raise_OnUpdate(this, new LinkEventArgs(NotifyReason.UpdateView));
            }
        }

        /// <summary>
        /// Two-argument private overload, separate from object.Equals. It serializes obj by its
        /// runtime type and compares the text exactly, so any difference in whitespace or
        /// declaration counts as unequal. obj must not be null, because GetType is called on it.
        /// </summary>
        private bool Equals(object obj, string strSerializedInfo)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());

            StringWriter strWriter = new StringWriter();
            serializer.Serialize(strWriter, obj);

            if (strWriter.ToString() != strSerializedInfo)
            {
                return false;
            }

            return true;

        }
        private void UpdateData(object obj, string strSerializedInfo)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());

            StringWriter strWriter = new StringWriter();
            serializer.Serialize(strWriter, obj);

            if (strWriter.ToString() != strSerializedInfo)
            {
                TextReader rdrMassCenter = new StringReader(strSerializedInfo);
                obj = serializer.Deserialize(rdrMassCenter);
            }
        }


        #endregion

        #region register_link

        /// <summary>
        /// Execute when link was requested update.<br/> The method must be defined by a derived class.
        /// </summary>
        /// <param name="obNotifier">The link notifier.</param>
        /// <param name="arg">Defined in Global without special circumstances.</param>
        public override void LinkRequestUpdate(object obNotifier, LinkEventArgs arg)
        {
            // The base handling runs first; while the document is closing nothing further is done.
            base.LinkRequestUpdate(obNotifier, arg);

            // クローズ処理中の場合は処理を行わない
            if (this.DoingClose == true)
            {
                return;
            }

            // The local flag triggers an immediate recompute; the field flag records the need for
            // OperationEnd. For example, a facet update during an operation (depth 1) only sets
            // the field, and OperationEnd then recomputes through CADOperation.
            bool blNeedRecalcMassProp = false;

            // 部品Propertyが追加されたら、アセンブリをアップデートする。
            if (NotifyReason.UpdateNavigator == arg.Reason)
            {
                // Only set faces and markers update their entries in assembly navigators.
                if ((obNotifier is PartSetFace) || (obNotifier is PartMarker))
                {
                    // Referenceに付記情報追加
                    UpdateNavigatorForReference(obNotifier as ObjectBase, false);
                }
            }
            // 部品Propertyが削除されたら、アセンブリをアップデートする。
            else if (NotifyReason.RemoveNavigator == arg.Reason)
            {
                // Removing a set face or marker strips its navigator entry, and removing a CAD
                // body makes the mass properties stale.
                if ((obNotifier is PartSetFace) || (obNotifier is PartMarker))
                {
                    // Referenceの付記情報削除
                    UpdateNavigatorForReference(obNotifier as ObjectBase, true);
                }
                else if (obNotifier is CAD.Body)
                {
                    // A removed body changes the totals, so both flags are set.
                    blNeedRecalcMassProp = true;
                    m_bNeedRecalcMassProp = true;
                }
            }
            else if ((NotifyReason.RecalcMassProp == arg.Reason) ||
                        (NotifyReason.UpdateFacet == arg.Reason))
            {
                // Explicit recompute requests and facet changes count only when they come from a
                // CAD body.
                if (obNotifier is CAD.Body)
                {
                    blNeedRecalcMassProp = true;
                    m_bNeedRecalcMassProp = true;
                }
            }

            // material 
            IMaterial mat = obNotifier as IMaterial;
            // A material change matters only if some body refers to that same material instance;
            // the first match is enough. Every entry in the Body category is treated as a CAD body
            // here.
            if (mat != null)
            {
                IEnumerable<ObjectBase> bodyList = this["Body"];
                List<ObjectBase> matedBody = new List<ObjectBase>();
                foreach (ObjectBase cad in bodyList)
                {
                    CAD.Body cadBody = cad as CAD.Body;
                    if (cadBody.Material == mat)
                    {
                        blNeedRecalcMassProp = true;
                        m_bNeedRecalcMassProp = true;

                        break;
                    }
                }

            }


            // An immediate recompute runs only when no operation is open; otherwise OperationEnd
            // handles it.
            if ((blNeedRecalcMassProp == true) && (m_nSkipRecalcMassProp == 0))
            {
                this.MassPropertyInfo.RecalcMassProp();
            }
        }
        /// <summary>
        /// AssembledBodyの付記情報に、分散剛性要素を追加する。
        /// </summary>
        /// <param name="obj">obNotifierオブジェクト。</param>
        private void UpdateNavigatorForReference(ObjectBase obj, bool bRemoved)
        {
            // アセンブリの数ループ
            foreach (Link<Assembly, LinkContainer.None, LinkContainer.Update, LinkContainer.None> lnkAsm in this.m_lstAssem)
            {
                // Every assembly linked to this part is visited, and its document's bodies are
                // searched for assembled bodies whose instance references the notifying set face
                // or marker.
                Document3D doc3d = lnkAsm.Object.Document as Document3D;
                IEnumerable<ObjectBase> bodyList = doc3d["Body"];
                foreach (ObjectBase body in bodyList)
                {
                    AssembledBody asBody = body as AssembledBody;
                    if (asBody != null)
                    {
                        // ReferenceをLoop
                        for (int i = 0; i < asBody.Instance.References.Length; i++)
                        {
                            ReferencePartSetFace setface = asBody.Instance.References[i] as ReferencePartSetFace;
                            ReferencePartMarker marker = asBody.Instance.References[i] as ReferencePartMarker;

                            // ReferenceがPartSetFaceの可能性
                            if ((setface != null && setface.Object == obj) ||
                                // ReferenceがPartMarkerの可能性
                                (marker != null && marker.Object == obj))
                            {
                                // ナビゲーターの情報を取って来る
                                INavigatorItem nav = asBody;
                                // The assembled body's navigator XML is fetched; a null result
                                // stops the scan of that body's references.
                                string info = nav.GetModelNavigatorInformation();
                                if (null == info)
                                {
                                    break;
                                }

                                // On removal, ChildRemoved is raised with the untouched XML first,
                                // then ChildUpdated with the edited XML. On addition only
                                // ChildUpdated is raised, with the XML as fetched.
                                if (bRemoved == true)
                                {
                                    // RemoveNavigatorイベント発行
                                    asBody.Document.raise_OnChildRemoved(asBody, new DocumentEventArgs(info));

                                    // Bodyのナビゲーター情報(Reference部分)を削除
                                    XmlDocument doc = new XmlDocument();
                                    // The expected layout is root EntityInfo, then GroupInfo
                                    // children, then EntityInfo entries that each carry a "name"
                                    // attribute.
                                    doc.LoadXml(info);
                                    XmlNode root = doc.SelectSingleNode("EntityInfo");
                                    XmlNodeList entityNodes = null;
                                    string strEntityName = null;
                                    foreach (XmlNode group in doc.SelectNodes("EntityInfo/GroupInfo"))
                                    {
                                        entityNodes = group.SelectNodes("EntityInfo");
                                        foreach (XmlNode entityNode in entityNodes)
                                        {
                                            strEntityName = entityNode.Attributes["name"].Value;
                                            // Only the part after the last '/' is compared, so
                                            // "Part1/Face3" gives "Face3". A name with no '/'
                                            // gives LastIndexOf -1, so the whole name is kept.
                                            strEntityName = strEntityName.Substring(strEntityName.LastIndexOf("/") + 1);
                                            if ((obj as INamed).Name == strEntityName)
                                            {
                                                // If this was the group's only entry the whole group
                                                // is removed; otherwise only the entry.
                                                if (entityNodes.Count == 1)
                                                {
                                                    root.RemoveChild(group);
                                                }
                                                else
                                                {
                                                    group.RemoveChild(entityNode);
                                                }

                                                info = doc.InnerXml;
                                                // This leaves only the entry loop of the current
                                                // group; later groups are still scanned.
                                                break;
                                            }
                                        }

                                    }

                                    // UpdateNavigatorイベント発行
                                    asBody.Document.raise_OnChildUpdated(asBody, new DocumentEventArgs(info));

                                    // Only the first matching reference of each assembled body is
                                    // handled.
                                    break;
                                }
                                else
                                {
                                    // UpdateNavigatorイベント発行
                                    asBody.Document.raise_OnChildUpdated(asBody, new DocumentEventArgs(info));

                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region DesignStudy


        /// <summary>
        /// Collects every enabled object in the Body category that implements IEnable; objects
        /// without IEnable are skipped.
        /// </summary>
        public CAD.Body GetFirstCADBody()
        {
            IEnumerable<ObjectBase> bodys = this["Body"];
            List<ObjectBase> enabled = new List<ObjectBase>();

            uint count = 0;
            foreach (ObjectBase body in bodys)
            {
                IEnable en = body as IEnable;
                if (en != null)
                {
                    if (en.Enabled == true)
                    {
                        enabled.Add(body);
                        count++;
                    }
                }
            }

            const uint start = 1;
            // Because start is 1, this test means "at least one enabled body". The first one is
            // returned cast to CAD.Body, which is null if it is another kind of object.
            if (start <= count)
            {
                return enabled[0] as CAD.Body;
            }

            return null;
        }
        #endregion

        #region Find
        /// <summary>
        /// 指定した名前（階層付き）を元にエンティティを取得
        /// </summary>
        /// <param name="strName">検索する名前</param>
        /// <returns>見つかったエンティティ</returns>
        public override ObjectBase FindLocal(string strName)
        {
            // The base lookup takes precedence; the body search is only a fallback.
            ObjectBase result = base.FindLocal(strName);

            if (result != null)
            {
                return result;
            }

            // The owner part of the hierarchical name, as INamedImpl.GetOwnerName gives it, is
            // compared with each CAD body's NameAttribute. An empty owner name or an empty
            // NameAttribute never matches.
            string BodyNameAttribute = INamedImpl.GetOwnerName(strName);
            string category = "Body";

            foreach (ObjectBase body in this[category])
            {
                if (string.IsNullOrEmpty(BodyNameAttribute) == false)
                {
                    CAD.Body CadBody = body as CAD.Body;
                    if ((CadBody != null) && (string.IsNullOrEmpty(CadBody.NameAttribute) == false) &&
                        (CadBody.NameAttribute == BodyNameAttribute))
                    {
                        return body;
                    }
                }
            }

            return null;
        }
        #endregion
        #region Class_MassProperty

        /// <summary>
        /// Mass property.
        /// </summary>
        [Serializable]
        public class MassProperty : LinkContainer
        {
            #region data

            /// <summary>
            /// Each value sits in a child wrapper, so replacing it raises a link update into this
            /// container's LinkRequestUpdate.
            /// </summary>
            private Child<Variable, LinkContainer.Update> m_Density;
            private Child<Variable, LinkContainer.Update> m_Mass;
            /// <summary>
            /// Six entries in the order Ixx, Iyy, Izz, Ixy, Izx, Iyz, matching GetData and the
            /// orientation matrix built in RecalcMassPropCore.
            /// </summary>
            private Child<Variable, LinkContainer.Update>[] m_arMomentOfInertia;
            private Child<TransformBase, LinkContainer.Update> m_transform;

            /// <summary>
            /// The type of SolidProperty.
            /// </summary>
            private MassPropertyType m_enPropType;
            /// <summary>
            /// Confirm for the existence of m_enPropType.
            /// </summary>
            private bool m_bTypeDefined;
            /// <summary>
            /// skip execution flag of recalc mass prop
            /// </summary>
            [NonSerialized]
            private bool m_bSkipRecalcMassProp;
            #endregion

            #region constructor

            /// <summary>
            /// Default Constructor
            /// </summary>
            public MassProperty()
            {
                // Creates empty child wrappers and sets the type to Solid; the values stay unset
                // until Initialize runs or deserialized data fills them.
                m_Density = new Child<Variable, LinkContainer.Update>(this);
                m_Mass = new Child<Variable, LinkContainer.Update>(this);

                // For data loading
                m_arMomentOfInertia = new Child<Variable, LinkContainer.Update>[6];
                for (int i = 0; i < 6; i++)
                {
                    m_arMomentOfInertia[i] = new Child<Variable, LinkContainer.Update>(this);
                }

                m_transform = new Child<TransformBase, LinkContainer.Update>(this);

                m_enPropType = MassPropertyType.Solid;
                m_bTypeDefined = true;
                m_bSkipRecalcMassProp = false;
            }


            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="factor">Convert factor</param>
            public MassProperty(Unit.ConvertFactor factor)
            {
                m_Density = new Child<Variable, LinkContainer.Update>(this);
                m_Mass = new Child<Variable, LinkContainer.Update>(this);

                // For data loading
                m_arMomentOfInertia = new Child<Variable, LinkContainer.Update>[6];
                for (int i = 0; i < 6; i++)
                {
                    m_arMomentOfInertia[i] = new Child<Variable, LinkContainer.Update>(this);
                }

                m_transform = new Child<TransformBase, LinkContainer.Update>(this);

                m_enPropType = MassPropertyType.Solid;
                m_bTypeDefined = true;
                m_bSkipRecalcMassProp = false;


                // Same setup as the default constructor, then default values are filled from the
                // conversion factor.
                Initialize(factor);
            }
            #endregion

            #region public_method

            /// <summary>
            /// Initialize member variable.
            /// </summary>
            /// <param name="factor">単位変換係数</param>
            public void Initialize(Unit.ConvertFactor factor)
            {
                // The default density is 7830 scaled by factor["M"] / factor["L^3"]; for example,
                // with 1000 and 1e9 this gives 0.00783. With a null factor the raw "7830" is used.
                m_Density.Object = new Variable(
                 (factor != null) ?
                 (7830d * factor["M"] / factor["L^3"]).ToString(CultureInfo.InvariantCulture) :
                 "7830");

                // The default mass is 1 scaled by factor["M"], or "1.0" with no factor.
                m_Mass.Object = new Variable(
                    (factor != null) ?
                    (1d * factor["M"]).ToString(CultureInfo.InvariantCulture) :
                    "1.0");


                // Indices 0 to 2 (the diagonal) get 1 scaled by factor["ML^2"]; indices 3 to 5
                // (the products) get "0.0".
                for (int i = 0; i < 6; i++)
                {
                    m_arMomentOfInertia[i].Object = new Variable(
                        (i < 3) ?
                            ((factor != null) ?
                            (1d * factor["ML^2"]).ToString(CultureInfo.InvariantCulture) :
                            "1.0") :
                            "0.0");
                }

                // ユーザ座標系を使用すると、各プロパティタブの入力欄と表示が合わない。
                m_transform.Object = new TransformMatrix();
            }

            #endregion

            #region IntfBean

            /// <summary>
            /// A density of target object.
            /// </summary>
            /// <value>Density information.</value>
            public Variable Density
            {
                get
                {
                    // Returns the density held in the child wrapper; the setter replaces the
                    // wrapped object.
                    return m_Density;
                }
                set
                {
                    m_Density.Object = value;
                }
            }
            /// <summary>
            /// Mass volume of the object to be performed mass characteristics calculated.
            /// </summary>
            /// <value>Mass value.</value>
            public Variable Mass
            {
                get
                {
                    return m_Mass;
                }
                set
                {
                    m_Mass.Object = value;
                }
            }

            /// <summary>
            /// Get or set a moment of inertia.
            /// </summary>
            /// <value>A moment of inertia value.</value>
            [XmlArray("MomentOfInertia"),
            XmlArrayItem("Element", typeof(Variable))]
            public Variable[] MomentOfInertia
            {
                get
                {
                    // A new array is built on every read, so replacing one of its slots does not
                    // touch the stored children; use the setter to replace moments.
                    Variable[] arVariable = new Variable[6];

                    for (int i = 0; i < 6; i++)
                    {
                        arVariable[i] = m_arMomentOfInertia[i].Object;
                    }

                    return arVariable;
                }

                set
                {
                    // Copies value.Length entries from index 0. A shorter array leaves the
                    // remaining moments unchanged, and one longer than six throws
                    // IndexOutOfRangeException.
                    for (int i = 0; i < value.Length; i++)
                    {
                        m_arMomentOfInertia[i].Object = value[i];
                    }
                }
            }

            /// <summary>
            /// Mass-cente.
            /// </summary>
            /// <value>Transform information.</value>
            [XmlElement("MassCenter", typeof(AbstractXmlSerializer<TransformBase>))]
            public TransformBase MassCenter
            {
                get
                {
                    return m_transform;
                }

                set
                {
                    m_transform.Object = value;
                }
            }

            /// <summary>
            /// Retrieve the value.Mass.Value.
            /// </summary>
            /// <value>Mass.Value.</value>
            public double MassValue
            {
                get
                {
                    // The numeric value of the mass variable, for callers that need no Variable
                    // object.
                    return m_Mass.Object.Value;
                }
            }

            /// <summary>
            /// Retrieve the value.MomentOfInertia.Value.
            /// </summary>
            /// <value>MomentOfInertia.Value.</value>
            public double[] MomentOfInertiaValue
            {
                get
                {
                    // A new array of the six numeric values, in the same order as MomentOfInertia.
                    double[] arValue = new double[6];

                    for (int i = 0; i < 6; i++)
                    {
                        arValue[i] = m_arMomentOfInertia[i].Object.Value;
                    }

                    return arValue;
                }
            }

            /// <summary>
            /// Retrieve the position value from <see cref="IXRANEX.Managed.TransformBase"/> value.
            /// </summary>
            /// <value>Position value.</value>
            public VectorBase MassCenterPositionValue
            {
                get
                {
                    // The position part of the stored mass-centre transform.
                    return m_transform.Object.Position;
                }
            }

            /// <summary>
            /// Retrieve the orientation value from <see cref="IXRANEX.Managed.TransformBase"/> value.
            /// </summary>
            /// <value>Orientation value.</value>
            public OMatrix MassCenterOrientationValue
            {
                get
                {
                    // The orientation part of the stored mass-centre transform.
                    return m_transform.Object.Orientation;
                }
            }

            /// <summary>
            /// solid or Users.
            /// </summary>
            /// <value>Type enum of solid.</value>
            public MassPropertyType SolidPropertyType
            {
                get
                {
                    // Solid and Density types let RecalcMassProp recompute the values; the User
                    // type keeps the values entered.
                    return m_enPropType;
                }
                set
                {
                    m_enPropType = value;
                }
            }
            #endregion

            /// <summary>
            /// param の質量特性値を再計算するかどうかの判定
            /// </summary>
            internal void RecalcMassProp()
            {
                // Only Solid and Density types are recomputed from the bodies; a User type leaves
                // Mass, moments and centre as they are.
                if (MassPropertyType.Solid == SolidPropertyType || MassPropertyType.Density == this.SolidPropertyType)
                {
                    RecalcMassPropCore();
                }
            }

            #region register_link

            /// <summary>
            /// A Link notifier.
            /// </summary>
            /// <param name="objNotifier">notice sender object</param>
            /// <param name="arg">Not special</param>
            public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
            {
                // Any child change first recomputes, then goes up to the base. If the
                // recomputation throws the mass-property exception, it is written to trace and the
                // base notification is skipped.
                try
                {
                    this.RecalcMassProp();

                    base.LinkRequestUpdate(objNotifier, arg);
                }
                catch (IXRANEX.Managed.CAD.Body.CalculateMassPropertyExeption exp)
                {
                    System.Diagnostics.Trace.WriteLine(exp.ToString());
                }

            }

            #endregion

            #region IFNotifier
            /// <summary>
            /// Execute after binary deserialize
            /// </summary>
            /// <param name="sender">object class</param>
            protected override void OnDeserialization(object sender)
            {
                try
                {
                    base.OnDeserialization(sender);

                    // A mass property deserialized without a density child gets one, with the
                    // default density converted between the document's kernel unit and its display
                    // unit.
                    if (m_Density == null)
                    {
                        m_Density = new Child<Variable, LinkContainer.Update>(this);

                        Unit docKernelUnit = this.Document.GetCopyOfKernelUnit();
                        Unit docUnit = this.Document.GetCopyOfUnit();

                        var fctr = new Unit.ConvertFactor(docKernelUnit, docUnit);

                        this.m_Density.Object = new Variable(
                         (fctr != null) ?
                         (7830d * fctr["M"] / fctr["L^3"]).ToString(CultureInfo.InvariantCulture) :
                         "7830");
                        // The conversion factor and both unit copies are disposed once the density
                        // has been computed.
                        fctr.Dispose();

                        docKernelUnit.Dispose();
                        docUnit.Dispose();
                    }

                    // The flag is true only when a constructor or the serialized data set it; when
                    // it is false, the object is treated as a User type.
                    if (m_bTypeDefined == false)
                    {
                        m_enPropType = MassPropertyType.User;
                        m_bTypeDefined = true;
                    }
                }
                catch (Exception exp)
                {
                    System.Diagnostics.Trace.WriteLine(exp.ToString());
                }

                return;
            }
            #endregion

            #region private_method

            /// <summary>
            /// Call to CAD kernel process for obtaining the solid in the mass characteristics.
            /// </summary>
            private void RecalcMassPropCore()
            {
                // Re-entry guard: setting Mass, moments and MassCenter below raises link updates
                // that call back into RecalcMassProp, and those calls return here at once. The
                // finally block clears the guard.
                if (m_bSkipRecalcMassProp == true)
                {
                    return;
                }
                m_bSkipRecalcMassProp = true;

                try
                {
                    // With no owning part document the method returns without changing anything.
                    PartDocument doc = this.Document as PartDocument;
                    if (doc == null)
                    {
                        return;
                    }
                    List<ObjectBase> objs = new List<ObjectBase>();
                    foreach (ObjectBase body in doc["Body"])
                    {
                        objs.Add(body);
                    }

                    // Starts at the number of bodies and is lowered once for each body whose mass
                    // is negligible.
                    int nSizeBody = objs.Count;

                    List<IXRANEX.Managed.VectorBase> plstPos = new List<IXRANEX.Managed.VectorBase>();
                    List<IXRANEX.Managed.OMatrix> plstOri = new List<IXRANEX.Managed.OMatrix>();
                    List<double> plstParMass = new List<double>();

                    double totalVol = 0.0;

                    if (objs.Count > 0)
                    {
                        foreach (var p in objs)
                        {
                            IXRANEX.Managed.CAD.Body pm = p as IXRANEX.Managed.CAD.Body;
                            // Initialize out parameters.
                            double dMass = 0.0;
                            TMatrix tmCenter = new TMatrix();

                            double[] arMomentOfInertia = new double[6];
                            double dVolume = 0.0;
                            bool catcheMassException = false;
                            bool calculatedLastMassException = false;
                            // A body's SkipException attribute is read before calculating. If it
                            // was not already true and the calculation reports an exception, the
                            // attribute is set to true (added if missing), provided the owner is a
                            // Document3D.
                            if (pm.Attributes.ContainsKey("SkipException") == true && pm.Attributes["SkipException"] is IXRANEX.Managed.AttributeValue<bool>)
                            {
                                catcheMassException = (pm.Attributes["SkipException"] as AttributeValue<bool>).Value;
                            }
                            // The Density type uses this object's density for every body. The
                            // Solid type uses each body's material density, or the document's
                            // default material when none is set.
                            if (MassPropertyType.Density == this.SolidPropertyType)
                            {
                                pm.CalculateMassProperty(ref dMass, ref dVolume, ref tmCenter, ref arMomentOfInertia, ref calculatedLastMassException, this.Density.Value, true);
                            }
                            else if (MassPropertyType.Solid == SolidPropertyType)
                            {
                                IXRANEX.Managed.Material.IMaterial material = pm.Material;
                                if (material == null)
                                {
                                    material = doc.GetDefaultMaterial();
                                }
                                pm.CalculateMassProperty(ref dMass, ref dVolume, ref tmCenter, ref arMomentOfInertia, ref calculatedLastMassException, material.DensityValue, true);
                            }

                            if (catcheMassException == false)
                            {
                                if (calculatedLastMassException == true && this.Document is IXRANEX.Managed.Document3D)
                                {
                                    if (pm.Attributes.ContainsKey("SkipException") == true && pm.Attributes["SkipException"] is IXRANEX.Managed.AttributeValue<bool>)
                                    {
                                        (pm.Attributes["SkipException"] as AttributeValue<bool>).Value = true;
                                    }
                                    else
                                    {
                                        pm.Attributes.Add("SkipException", new IXRANEX.Managed.AttributeValue<bool>(true));
                                    }
                                }
                            }

                            // Bodies below 1e-100 mass are left out of the lists and of the volume
                            // total. For example, two bodies with one massless body give nSizeBody
                            // 1 and one list entry.
                            if (dMass < (1e-100))
                            {
                                --nSizeBody;
                            }
                            else
                            {
                                // The diagonal takes Ixx, Iyy, Izz; the lower triangle gets
                                // [Y][X]=Ixy, [Z][X]=Izx, [Z][Y]=Iyz.
                                plstPos.Add(tmCenter.Position);

                                IXRANEX.Managed.OMatrix omtx = new IXRANEX.Managed.OMatrix();
                                omtx[IXRANEX.Managed.Coordinate.X][IXRANEX.Managed.Coordinate.X] = arMomentOfInertia[0];
                                omtx[IXRANEX.Managed.Coordinate.Y][IXRANEX.Managed.Coordinate.Y] = arMomentOfInertia[1];
                                omtx[IXRANEX.Managed.Coordinate.Z][IXRANEX.Managed.Coordinate.Z] = arMomentOfInertia[2];
                                omtx[IXRANEX.Managed.Coordinate.Y][IXRANEX.Managed.Coordinate.X] = arMomentOfInertia[3];
                                omtx[IXRANEX.Managed.Coordinate.Z][IXRANEX.Managed.Coordinate.X] = arMomentOfInertia[4];
                                omtx[IXRANEX.Managed.Coordinate.Z][IXRANEX.Managed.Coordinate.Y] = arMomentOfInertia[5];

                                plstOri.Add(omtx);

                                plstParMass.Add(dMass);
                                totalVol += dVolume;

                            }
                        }
                    }

                    // この処理により、m_nSizeBody の値が0になる可能性有り。
                    if (0.0 == totalVol)
                    {
                        // A zero total volume is treated the same as having no bodies.
                        nSizeBody = 0;
                    }

                    MultiBodyCalculation.BodyInf ret = new MultiBodyCalculation.BodyInf(0.0);
                    if (nSizeBody != 0)
                    {
                        // If there is a body count but no positions, the method returns and the
                        // stored values stay as they were.
                        if (plstPos.Count == 0)
                        {
                            return;
                        }
                        // The per-body centres, inertia matrices and masses are combined into one
                        // total mass, inertia and centre.
                        MultiBodyCalculation.GetTotalMassInertiaForAseembledBody(
                                                     plstPos, plstOri, plstParMass, nSizeBody,
                                                     ref ret);
                    }
                    else
                    {
                        // Bug632239 Body数が0の場合もmass, moment of inertiaを記入する。
                        ret.mass = 1;
                        // With no usable body the mass and diagonal moments are set to 1; the
                        // other entries keep what BodyInf(0.0) gave them.
                        ret.Inertia[0] = 1;
                        ret.Inertia[1] = 1;
                        ret.Inertia[2] = 1;
                    }

                    // Each assignment raises a link update; the re-entry guard makes the nested
                    // recompute return at once.
                    this.Mass.Value = ret.mass;

                    for (int i = 0; i < 6; i++)
                    {
                        // Sets Value on the Variable objects returned by the MomentOfInertia
                        // getter, in the order Ixx, Iyy, Izz, Ixy, Izx, Iyz.
                        this.MomentOfInertia[i].Value = ret.Inertia[i];
                    }

                    IXRANEX.Managed.VectorBase mass_pos = new Vector();
                    for (int k = 0; k < 3; k++)
                    {
                        mass_pos[(uint)k] = ret.position[k];
                    }

                    // The centre gets the combined position and a new OrientationMatrix; the
                    // inertia is stored only in MomentOfInertia.
                    TransformBase ptbBase = new TransformPointAndOrientation(new PointExpression(mass_pos), new OrientationMatrix());

                    this.MassCenter = ptbBase;
                }
                catch (CAD.Body.CalculateMassPropertyExeption exp)
                {
                    // The mass-property exception is passed up to the caller (the container's
                    // LinkRequestUpdate logs it); any other exception is written to trace and not
                    // rethrown.
                    throw exp;
                }
                catch (Exception exp)
                {
                    System.Diagnostics.Trace.WriteLine(exp.ToString());
                }
                finally
                {
                    // The guard is always cleared, including after the early returns and the
                    // rethrow.
                    m_bSkipRecalcMassProp = false;
                }

                return;
            }

            #endregion
        }
        #endregion //ネストClass_MassProperty

    }
}
