/*
 * Implements the shared analysis document on top of Document3D. It holds a gravity object,
 * increment-time settings, a list of simulation configurations with one active configuration, and
 * a map from simulation scenarios to active flags. Each change to the configuration list or the
 * scenario map is first reported to the history manager through DocumentSimpleValueModifiedEvent,
 * with a copy of the old value, so it can be undone. Gravity and increment time are stored as XML
 * attributes by GetData and SetData. Delete requests are filtered so that gravity and materials in
 * use stay in place. After deserialization, assemblies are registered again and configurations
 * with duplicate names are dropped.
 */
namespace IXRANEX.Managed.DAFUL
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml;
    using IXRANEX.Managed;
    using IXRANEX.Managed.CAD;
    using IXRANEX.Managed.DAFUL;
    using IXRANEX.Managed.DAFUL.Properties;
    using IXRANEX.Managed.History;
    using IXRANEX.Managed.Material;
    using IXRANEX.Managed.Render;
    using IXRANEX.Managed.Simulation;
    using IXRANEX.Managed.Utility;

    /// <summary>
    /// Serializable, so field values come from the binary stream; m_bSkipGravity is excluded and is
    /// reset in OnDeserialization.
    /// </summary>
    [Serializable]
    public abstract class DocumentAnalysis : Document3D
    {
        /// <summary>
        /// Scenario-to-active-flag map keyed by Link wrappers rather than Scenario objects, so
        /// lookups by Scenario go through ActiveSimulationScenarioMap, which rebuilds a plain
        /// dictionary.
        /// </summary>
        private Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool> m_dicSimulationScenarioToActive;
        /// <summary>
        /// Increment time value; the constructor sets it to 0.5, and m_IncrementTime says whether
        /// it is used.
        /// </summary>
        private double m_dIncrementTime;
        private bool m_IncrementTime;
        /// <summary>
        /// Configurations wrapped in Child links; the Configurations getter unwraps them with a
        /// cast and keeps list order.
        /// </summary>
        private List<Child<Configuration, LinkContainer.Update>> m_lstConfiguration;
        /// <summary>
        /// When true, GetData and SetData skip the gravity and increment-time attributes;
        /// subclasses can set it because it is protected.
        /// </summary>
        [NonSerialized]
        protected bool m_bSkipGravity;
        /// <summary>
        /// Gravity held through a Child link; the Gravity property casts it back and its setter
        /// raises a link-child event first.
        /// </summary>
        private Child<Gravity, LinkContainer.None> m_gravity;
        /// <summary>
        /// Active configuration; while it is null, IsEnabledImpl reports every object as enabled
        /// and SetEnableImpl does nothing.
        /// </summary>
        private Configuration m_scActive;

        /// <summary>
        /// Called last in OnPostMakeDocumentImpl, after gravity, increment time and interface
        /// support are set up.
        /// </summary>
        protected abstract void InitializeSimParam();
        /// <summary>
        /// Creates empty containers and sets increment time to 0.5 with UseIncrementTime false; the
        /// gravity link stays empty until OnPostMakeDocumentImpl or the Gravity setter fills it.
        /// </summary>
        public DocumentAnalysis(nuint docCore) 
            : base(docCore)
        {
            this.m_gravity = new Child<Gravity, LinkContainer.None>(this);
            this.m_dicSimulationScenarioToActive = new Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>();
            this.m_lstConfiguration = new List<Child<Configuration, LinkContainer.Update>>();
            this.m_dIncrementTime = 0.5;
            this.m_IncrementTime = false;
        }

        /// <summary>
        /// Adds the instance-container history addon only when a history manager exists, and before
        /// the base registers its own addons.
        /// </summary>
        protected override void RegisterAddon()
        {
            IHistorySupport historySupport = this;
            if (historySupport.HistoryManager != null)
            {
                historySupport.HistoryManager.RegisterAddon(new InstanceContainerHistMgrAddon());
            }
            base.RegisterAddon();
        }

        /// <summary>
        /// Appends a body/transformation pair for every buildable body: top-level bodies get the
        /// assembled instance's matrix (or a new TMatrix when not assembled), subsystem references
        /// get their FullTransformation, and each subsystem's original document is then searched
        /// recursively.
        /// </summary>
        public override void GetBodyAndTransformation(ref List<Document3D.ExportBodyInfo> lstBodyInfo)
        {
            foreach (ObjectBase baseBody in base["Body"])
            {
                IHasBuilder builder = baseBody as IHasBuilder;
                if (builder != null)
                {
                    // A freshly constructed matrix is used for bodies that are not AssembledBody
                    // instances.
                    TMatrix mat = new TMatrix();
                    if (builder is AssembledBody)
                    {
                        mat = ((AssembledBody)builder).Instance.Transformation.TransformationMatrix;
                    }
                    foreach (ObjectBase body in builder.GetBuilder())
                    {
                        lstBodyInfo.Add(new Document3D.ExportBodyInfo(body as Body, mat));
                    }
                }
            }
            foreach (ObjectBase subBase in base["SubSystem"])
            {
                SubSystem subSystem = subBase as SubSystem;
                foreach (Reference reference in subSystem.Instance.References)
                {
                    if (reference.Prototype is IHasBuilder)
                    {
                        TMatrix transformationMatrix = reference.FullTransformation;
                        foreach (ObjectBase body in (reference.Prototype as IHasBuilder).GetBuilder())
                        {
                            lstBodyInfo.Add(new Document3D.ExportBodyInfo(body as Body, transformationMatrix));
                        }
                    }
                }
                // Recursion into the subsystem's source document adds that document's own Body and
                // SubSystem contents to the same list.
                subSystem.Instance.Assembly.OriginalDocument.GetBodyAndTransformation(ref lstBodyInfo);
            }
        }

        protected override bool IsEnabledImpl(ObjectBase ob)
        {
            return ((this.ActiveSimulationConfiguration == null) || this.ActiveSimulationConfiguration.IsEnabled(ob));
        }

        protected override void SetEnableImpl(ObjectBase ob, bool bEnable)
        {
            if (this.ActiveSimulationConfiguration != null)
            {
                this.ActiveSimulationConfiguration.SetEnable(ob, bEnable);
            }
        }

        /// <summary>
        /// Objects whose IInterface.IsInterface flag is set are left out of the written output; all
        /// others go to the base rule.
        /// </summary>
        protected override bool SkipObjectInWriting(ObjectBase obj)
        {
            if (obj is IInterface)
            {
                IInterface _interface = obj as IInterface;
                if (_interface.IsInterface)
                {
                    return true;
                }
            }
            return base.SkipObjectInWriting(obj);
        }

        /// <summary>
        /// Sealed so that subclasses hook in through OnPostMakeDocumentImpl; it runs only when the
        /// creation info is a DocCreateAnalysisInfo, otherwise only the base step runs.
        /// </summary>
        protected sealed override void OnPostMakeDocument(DocCreateInfo info)
        {
            base.OnPostMakeDocument(info);
            DocCreateAnalysisInfo analysisInfo = info as DocCreateAnalysisInfo;
            if (analysisInfo != null)
            {
                this.OnPostMakeDocumentImpl(analysisInfo);
            }
        }

        /// <summary>
        /// Order matters: gravity and increment settings are set before interface initialization
        /// and before the abstract InitializeSimParam, so both can read them.
        /// </summary>
        protected virtual void OnPostMakeDocumentImpl(DocCreateAnalysisInfo info)
        {
            IXRANEX.Managed.Vector vector = new IXRANEX.Managed.Vector(info.GravityX, info.GravityY,info.GravityZ);

            // Replaces the gravity through the Gravity setter, so a link-child modified event is
            // raised.
            this.Gravity = new Gravity(vector);

            this.IncrementTime = info.IncrementTime;
            this.UseIncrementTime = info.UseIncrementTime;
            if (typeof(IInterfaceSupport).IsInstanceOfType(this))
            {
                ((IInterfaceSupport)this).Initialize();
            }
            this.InitializeSimParam();
        }

        /// <summary>
        /// A null writer writes nothing; otherwise the base data is written first and the
        /// gravity/increment attributes are added to the same node.
        /// </summary>
        public override void GetData(XmlNode writer)
        {
            if (writer != null)
            {
                base.GetData(writer);
                if (writer.OwnerDocument == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_OwnerDocumentIsNull"));
                }
                if (!this.m_bSkipGravity)
                {
                    XmlAttribute attrGravity = writer.OwnerDocument.CreateAttribute("gravity");
                    if (this.Gravity != null)
                    {
                        // Formats as "x, y, z" with invariant culture, e.g. gravity (0, -9.81, 0)
                        // becomes "0, -9.81, 0"; SetData splits this back on commas.
                        object[] objArray = new object[] { this.Gravity.Vector.X.ToString(CultureInfo.InvariantCulture), ", ", this.Gravity.Vector.Y.ToString(CultureInfo.InvariantCulture), ", ", this.Gravity.Vector.Z.ToString(CultureInfo.InvariantCulture) };
                        attrGravity.Value = string.Concat(objArray);
                        writer.Attributes.Append(attrGravity);
                    }
                    XmlAttribute attrUseIncrementTime = writer.OwnerDocument.CreateAttribute("use_increment_time");
                    // Written as lowercase "true"/"false", which Convert.ToBoolean in SetData
                    // accepts.
                    attrUseIncrementTime.Value = string.Format("{0}", this.UseIncrementTime ? "true" : "false");
                    writer.Attributes.Append(attrUseIncrementTime);
                    XmlAttribute attrIncrementTime = writer.OwnerDocument.CreateAttribute("increment_time");
                    // Invariant culture keeps a dot decimal separator, e.g. 0.5 is written as
                    // "0.5" on any locale.
                    attrIncrementTime.Value = string.Format(CultureInfo.InvariantCulture, "{0}", this.IncrementTime);
                    writer.Attributes.Append(attrIncrementTime);
                }
            }
        }

        /// <summary>
        /// Reads the attributes written by GetData; any missing attribute, null value, wrong
        /// component count or unparsable number throws an Exception carrying a resource message,
        /// and the original parse exception is not kept.
        /// </summary>
        public override void SetData(XmlNode reader)
        {
            base.SetData(reader);
            if (!this.m_bSkipGravity)
            {
                XmlAttribute attrGravity = reader.Attributes["gravity"];
                if (attrGravity == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_XmlAttributeOfGravityIsNull"));
                }
                string strGravity = attrGravity.Value;
                if (strGravity == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_GravityStringIsNull"));
                }
                // "0, -9.81, 0" splits into "0", " -9.81", " 0"; the leading spaces are accepted
                // by invariant-culture double parsing, so the vector becomes (0, -9.81, 0).
                string[] strArray = strGravity.Split(new char[] { ',' });
                if (3 != strArray.Length)
                {
                    throw new Exception(Resource.GetText("ID_MSG_LengthOfGravityInformationIsNotThree"));
                }
                double[] numArray = new double[strArray.Length];
                for (int i = 0; i < numArray.Length; i++)
                {
                    try
                    {
                        numArray[i] = System.Convert.ToDouble(strArray[i], CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                        throw new Exception(Resource.GetText("ID_MSG_GravityValuesAreNotNumber"));
                    }
                }
                Vector gravity = new Vector(numArray[0], numArray[1], numArray[2]);
                // Writes into the existing Gravity object instead of replacing it, so a Gravity
                // must already be assigned before SetData runs.
                this.Gravity.Vector = gravity;

                XmlAttribute attrUseIncrementTime = reader.Attributes["use_increment_time"];
                if (attrUseIncrementTime == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_XmlAttributeOfIncrementTime"));
                }
                string strUseIncrementTime = attrUseIncrementTime.Value;
                if (strUseIncrementTime == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_IncrementTimeIsNull"));
                }
                // Parses once only to validate and turn a failure into a resource message; the
                // value is parsed again for the assignment below.
                try
                {
                    System.Convert.ToBoolean(strUseIncrementTime);
                }
                catch
                {
                    throw new Exception(Resource.GetText("ID_MSG_GravityValuesAreNotNumber"));
                }
                // Convert.ToBoolean accepts "true"/"false" in any letter case.
                this.UseIncrementTime = System.Convert.ToBoolean(strUseIncrementTime);
                XmlAttribute attrIncrementTime = reader.Attributes["increment_time"];
                if (attrIncrementTime == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_XmlAttributeOfIncrementTime"));
                }
                string strIncrementTime = attrIncrementTime.Value;
                if (strIncrementTime == null)
                {
                    throw new Exception(Resource.GetText("ID_MSG_IncrementTimeIsNull"));
                }
                try
                {
                    System.Convert.ToDouble(strIncrementTime, CultureInfo.InvariantCulture);
                }
                catch
                {
                    throw new Exception(Resource.GetText("ID_MSG_GravityValuesAreNotNumber"));
                }
                this.IncrementTime = System.Convert.ToDouble(strIncrementTime, CultureInfo.InvariantCulture);
            }
        }


        /// <summary>
        /// Visits every object in every category, asks it to fill its argument list, and pairs each
        /// argument's FullName with its runtime type name; an argument shared by several objects
        /// appears once per object.
        /// </summary>
        public override List<KeyValuePair<string, string>> GetAllArgumentList()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string str in base.Categories)
            {
                foreach (ObjectBase ob in base[str])
                {
                    LinkedList<ObjectBase> objects = new LinkedList<ObjectBase>();
                    ob.GetArgumentList(objects);
                    foreach (ObjectBase argument in objects)
                    {
                        list.Add(new KeyValuePair<string, string>((argument as INamed).FullName, argument.GetType().FullName));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a sign plus axis label only when exactly one component is non-zero, e.g. (0,
        /// -9.81, 0) gives SIG_Minus + SIG_Y; a zero vector or a vector with two or more non-zero
        /// components, e.g. (1, 1, 0), gives SIG_OtherDirection.
        /// </summary>
        private static string GetDirectionGravity(VectorBase gravity)
        {
            if (gravity.X != 0.0 && gravity.Y == 0.0 && gravity.Z == 0.0)
            {
                return ((gravity.X < 0.0) ? Resources.SIG_Minus : Resources.SIG_Plus) + Resources.SIG_X;
            }
            if (gravity.X == 0.0 && gravity.Y != 0.0 && gravity.Z == 0.0)
            {
                return ((gravity.Y < 0.0) ? Resources.SIG_Minus : Resources.SIG_Plus) + Resources.SIG_Y;
            }
            if (gravity.X == 0.0 && gravity.Y == 0.0 && gravity.Z != 0.0)
            {
                return ((gravity.Z < 0.0) ? Resources.SIG_Minus : Resources.SIG_Plus) + Resources.SIG_Z;
            }
            return Resources.SIG_OtherDirection;
        }

        /// <summary>
        /// Removes the first link whose scenario equals ss, recording history first; returns false
        /// when none matches.
        /// </summary>
        private bool RemoveSimulationScenario(Scenario ss)
        {
            foreach (Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None> link in this.m_dicSimulationScenarioToActive.Keys)
            {
                if (link.Object == ss)
                {
                    this.DocumentSimpleValueModifiedForSimulationScenario();
                    this.m_dicSimulationScenarioToActive.Remove(link);
                    // Returning right after Remove stops the foreach over Keys, which must not
                    // continue on a dictionary that has just been changed.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Records an undo snapshot of the configuration list (a new list holding the same Child
        /// objects) with the configuration-update addon; nothing is recorded without a history
        /// manager.
        /// </summary>
        private void DocumentSimpleValueModifiedForConfiguration()
        {
            IHistorySupport historySupport = this;
            if (historySupport.HistoryManager != null)
            {
                UpdateSimulationConfigurationAddon addon = historySupport.HistoryManager.GetAddon(typeof(UpdateSimulationConfigurationAddon)) as UpdateSimulationConfigurationAddon;
                IUpdateDocAddOn[] addOns = new IUpdateDocAddOn[] { addon };
                List<Child<Configuration, LinkContainer.Update>> preValue = new List<Child<Configuration, LinkContainer.Update>>(this.m_lstConfiguration);
                DocumentSimpleValueModifiedEvent<List<Child<Configuration, LinkContainer.Update>>>.DocumentSimpleValueModified(this, this, "m_lstConfiguration", preValue, addOns);
            }
        }

        /// <summary>
        /// History callback that rebuilds the scenario map from saved scenario keys: key i is
        /// paired with the i-th value of the saved dictionary, so both must be in the same order.
        /// For example, keys [k1, k2] and values [true, false] give {k1: true, k2: false}. A null
        /// dictionary gives null, and a count mismatch returns the saved dictionary unchanged.
        /// </summary>
        private object PreExecute(object objKeyList, object objDictionary)
        {
            List<nuint> list = objKeyList as List<nuint>;
            Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool> dictionary = objDictionary as Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>;
            if (dictionary == null)
            {
                return null;
            }
            if (dictionary.Count != list.Count)
            {
                return dictionary;
            }
            int index = 0;
            bool[] arActive = new bool[dictionary.Count];
            dictionary.Values.CopyTo(arActive, 0);
            Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool> dicActive = new Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>();
            foreach (nuint key in list)
            {
                // New Link objects are created for the scenarios found by key instead of reusing
                // the saved links.
                dicActive.Add(new Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>(this, ObjectBase.GetObjectByKey(key) as Scenario), arActive[index]);
                index++;
            }
            return dicActive;
        }

        /// <summary>
        /// Saves the scenario keys and a copy of the current map, and registers PreExecute to
        /// rebuild the map from them; unlike the configuration version it has no history-manager
        /// check here.
        /// </summary>
        private void DocumentSimpleValueModifiedForSimulationScenario()
        {
            List<nuint> eventArgs = new List<nuint>();
            foreach (Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None> link in this.m_dicSimulationScenarioToActive.Keys)
            {
                nuint item = link.Object.Key;
                eventArgs.Add(item);
            }
            Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool> preValue = new Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>(this.m_dicSimulationScenarioToActive);
            DocumentSimpleValueModifiedEvent<Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>>.DocumentSimpleValueModified(this, this, "m_dicSimulationScenarioToActive", preValue, eventArgs, new DocumentSimpleValueModifiedEvent<Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>>.PreExecuteCallback(this.PreExecute));
        }

        /// <summary>
        /// History is recorded even when ss is already present; an existing entry keeps its flag,
        /// so a scenario is never added twice.
        /// </summary>
        private void AddToActiveSimulationScenarioMap(Scenario ss, bool bActive)
        {
            this.DocumentSimpleValueModifiedForSimulationScenario();
            if (!this.ActiveSimulationScenarioMap.ContainsKey(ss))
            {
                this.m_dicSimulationScenarioToActive.Add(new Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>(this, ss), bActive);
            }
        }

        /// <summary>
        /// Runs through ActiveSimulationScenarioMap, which builds a new dictionary on each call, so
        /// the cost grows with the number of scenarios.
        /// </summary>
        public bool IsContainSimulationScenarioInMap(Scenario ss)
        {
            return this.ActiveSimulationScenarioMap.ContainsKey(ss);
        }

        /// <summary>
        /// A scenario not yet in the map is added with false first, so a read can change the
        /// document and record history.
        /// </summary>
        public bool GetStateFromActiveSimulationScenarioMap(Scenario ss)
        {
            if (!this.ActiveSimulationScenarioMap.ContainsKey(ss))
            {
                this.AddToActiveSimulationScenarioMap(ss, false);
            }
            return this.ActiveSimulationScenarioMap[ss];
        }

        /// <summary>
        /// Records history before checking anything; the flag is written and Modified set only when
        /// the scenario is present and its flag differs, and the loop ends at once after the write.
        /// </summary>
        public void SetStateFromActiveSimulationScenarioMap(Scenario ss, bool bActive)
        {
            this.DocumentSimpleValueModifiedForSimulationScenario();
            if (this.ActiveSimulationScenarioMap.ContainsKey(ss))
            {
                foreach (Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None> key in this.m_dicSimulationScenarioToActive.Keys)
                {
                    if ((key.Object == ss) && (this.m_dicSimulationScenarioToActive[key] != bActive))
                    {
                        this.m_dicSimulationScenarioToActive[key] = bActive;
                        base.Modified = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a configuration already in the list (compared with ==), but the
        /// history snapshot is taken in every case.
        /// </summary>
        public bool AddConfiguration(Configuration config)
        {
            this.DocumentSimpleValueModifiedForConfiguration();
            Configuration[] configurations = this.Configurations;
            // Configurations returns null rather than an empty array when the list is empty.
            if (configurations != null)
            {
                foreach (Configuration existing in configurations)
                {
                    if (existing == config)
                    {
                        return false;
                    }
                }
            }
            this.m_lstConfiguration.Add(new Child<Configuration, LinkContainer.Update>(this, config));
            return true;
        }

        /// <summary>
        /// When the same configuration appears more than once, the loop keeps the last match, and
        /// only that one entry is removed.
        /// </summary>
        public bool RemoveConfiguration(Configuration config)
        {
            this.DocumentSimpleValueModifiedForConfiguration();
            Child<Configuration, LinkContainer.Update> item = null;
            foreach (Child<Configuration, LinkContainer.Update> child in this.m_lstConfiguration)
            {
                if (child.Object == config)
                {
                    item = child;
                }
            }
            if (item != null)
            {
                this.m_lstConfiguration.Remove(item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks each configuration and its ExtraConfigs to destroy themselves through
        /// LinkRequestDestroy, then empties the list; it does nothing beyond the history snapshot
        /// when the list is empty.
        /// </summary>
        protected void ClearConfiguration()
        {
            this.DocumentSimpleValueModifiedForConfiguration();
            if ((this.m_lstConfiguration != null) && (this.m_lstConfiguration.Count > 0))
            {
                foreach (Configuration config in this.Configurations)
                {
                    if (config != null)
                    {
                        if (config.ExtraConfigs != null)
                        {
                            config.ExtraConfigs.LinkRequestDestroy(null, null);
                        }
                        config.LinkRequestDestroy(null, null);
                    }
                }
                this.m_lstConfiguration.Clear();
            }
        }

        public IMaterial GetDefaultMaterial()
        {
            return this.GetDefaultMaterial(true);
        }

        /// <summary>
        /// Returns the first ISO material tagged with AttributeNotDeleteFromNavigator. If there is
        /// none, a new ISO is named, initialized, tagged and commented. It is added to the document
        /// only when bAdd is true, so calls with false each return a new material that is not in
        /// the document.
        /// </summary>
        public IMaterial GetDefaultMaterial(bool bAdd)
        {
            ISO smaterial = null;
            foreach (ObjectBase ob in base["Material"])
            {
                IMaterial material = (IMaterial)ob;
                smaterial = material as ISO;
                if ((smaterial != null) && smaterial.Attributes.ContainsKey("AttributeNotDeleteFromNavigator"))
                {
                    return smaterial;
                }
            }
            smaterial = new ISO(base.GetNewEntityName("MAT"));

            // Initialized with the document's conversion factor so the material's values match the
            // document units.
            smaterial.Initialize(base.InitialConvertFactor);

            smaterial.Attributes.Add("AttributeNotDeleteFromNavigator", new AttributeNotDeleteFromNavigator());
            smaterial.Comment = Resource.GetText("ID_INFORM_UndeletableMaterial");
            if (bAdd)
            {
                base.Add(smaterial);
            }
            return smaterial;
        }

        /// <summary>
        /// Uses the same search as GetDefaultMaterial but never creates a material.
        /// </summary>
        public bool IsExistDefaultMaterial()
        {
            ISO smaterial = null;
            foreach (ObjectBase ob in base["Material"])
            {
                IMaterial material = (IMaterial)ob;
                smaterial = material as ISO;
                if ((smaterial != null) && smaterial.Attributes.ContainsKey("AttributeNotDeleteFromNavigator"))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When a destroyed notifier is one of the mapped scenarios, its entry is removed; the loop
        /// runs over the rebuilt copy from ActiveSimulationScenarioMap, so removing from the
        /// underlying dictionary inside it is allowed.
        /// </summary>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);
            if (arg.Reason == NotifyReason.Destroyed)
            {
                foreach (Scenario scenario in this.ActiveSimulationScenarioMap.Keys)
                {
                    if (scenario == objNotifier)
                    {
                        this.RemoveSimulationScenario(scenario);
                    }
                }
            }
        }

        /// <summary>
        /// An instance container that reports IsDestroyContainer is destroyed here and counts as a
        /// failed reassembly.
        /// </summary>
        protected override bool ReAssemblyImpl(ObjectBase ob)
        {
            if(!base.ReAssemblyImpl(ob))
            {
                return false;
            }
            InstanceContainer container = ob as InstanceContainer;
            if ((container != null) && container.IsDestroyContainer())
            {
                ob.DestroyObject();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true to block deletion. Checks run in this order: the base rule, the document's
        /// own gravity object, a spline used by a material that must stay, a material that must
        /// stay, then entity attributes. The two material cases show a modal warning box before
        /// refusing.
        /// </summary>
        protected override bool SkipDelete(ObjectBase obj)
        {
            if (base.SkipDelete(obj))
            {
                return true;
            }
            DocumentAnalysis document = obj.Document as DocumentAnalysis;
            if ((document != null) && (document.Gravity == obj))
            {
                return true;
            }
            if (typeof(ISpline).IsInstanceOfType(obj))
            {
                List<IEventProvider> targetListForUpdate = obj.GetTargetListForUpdate();
                foreach (IEventProvider provider in targetListForUpdate)
                {
                    ObjectEventCore core = provider as ObjectEventCore;
                    if (core != null)
                    {
                        IMaterial material = core.Object as IMaterial;
                        if ((material != null) && !this.DeletableMaterial(material as ObjectBase))
                        {
                            MessageBox.Show(Resource.GetText("ID_NotRemoveSpline"), Resource.GetText("ID_CAPTION_WARNING"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return true;
                        }
                    }
                }
            }
            if (!this.DeletableMaterial(obj))
            {
                MessageBox.Show(Resource.GetText("ID_NotRemoveMaterial"), Resource.GetText("ID_CAPTION_WARNING"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return true;
            }
            if (!(obj is Object<EntityEventCore>))
            {
                return false;
            }
            if ((obj as Object<EntityEventCore>).Attributes == null)
            {
                return false;
            }
            // For entity objects, the outcome depends on the ObjectFeature attribute's CanDelete
            // flag and on whether AttributeNotDeleteFromNavigator is present.
            if ((((obj != null) && (obj as Object<EntityEventCore>).Attributes.ContainsKey("ObjectFeature")) && ((obj as Object<EntityEventCore>).Attributes["ObjectFeature"] as AttributeObjectFeature).CanDelete)
                || ((obj != null) && (obj as Object<EntityEventCore>).Attributes.ContainsKey("AttributeNotDeleteFromNavigator")))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Non-materials are always deletable. A material is kept when any update target is an
        /// ObjectEventCore wrapping a Body, or is a BeamInfo instance from the beam group assembly.
        /// </summary>
        private bool DeletableMaterial(ObjectBase obj)
        {
            if (!(obj is IMaterial))
            {
                return true;
            }
            List<IEventProvider> targetListForUpdate = obj.GetTargetListForUpdate();
            foreach (IEventProvider provider in targetListForUpdate)
            {
                if (provider is ObjectEventCore)
                {
                    if ((provider as ObjectEventCore).Object as Body != null)
                    {
                        return false;
                    }
                    continue;
                }
                if (provider != null)
                {
                    // The beam type is looked up by its assembly-qualified name at run time; when
                    // it cannot be resolved, GetType returns null and only the Body check applies.
                    Type type = Type.GetType("IXRANEX.Managed.DAFUL.Beam.BeamInfo,VMDBeamGroup");
                    if ((null != type) && type.IsInstanceOfType(provider))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override void PostOpenDocumentAfterErrCheckEvent()
        {
            base.PostOpenDocumentAfterErrCheckEvent();
            // Tells the instance-container history addon which file was opened, after the base
            // error-check step.
            InstanceContainerHistMgrAddon.OpenInstanceContainer(this.FilePath);
        }

        public override void PostCloseDocument()
        {
            base.PostCloseDocument();
            // Uses base.Document's file path to record a closed-container history event after the
            // base close.
            ClosedInstanceContainerHistEvent eventArgs = new ClosedInstanceContainerHistEvent(base.Document.FilePath);
            InstanceContainerHistEventBase.AddEventCore(base.Document, eventArgs);
        }

        /// <summary>
        /// Empty by default; subclasses that use scenarios override it.
        /// </summary>
        public virtual string SimulationScenarioTypeName
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string GetSimulationConfigurationType()
        {
            return Resources.SIG_SCGeneral;
        }

        /// <summary>
        /// Completes the object graph after binary deserialization. A scenario map missing from the
        /// stream is rebuilt from the SimulationScenario category with every entry active.
        /// Instance-container assemblies are registered again with their original documents, and
        /// configurations with duplicate names are removed. Any exception is only traced, so the
        /// remaining steps are skipped without notice.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            try
            {
                base.OnDeserialization(sender);
                this.m_bSkipGravity = false;
                if (this.m_dicSimulationScenarioToActive == null)
                {
                    this.m_dicSimulationScenarioToActive = new Dictionary<Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None>, bool>();
                    foreach (ObjectBase ob in base["SimulationScenario"])
                    {
                        Scenario ss = ob as Scenario;
                        if (ss != null)
                        {
                            // Goes through AddToActiveSimulationScenarioMap, so history is
                            // recorded for each scenario added while loading.
                            this.AddToActiveSimulationScenarioMap(ss, true);
                        }
                    }
                }
                if (this.m_lstConfiguration == null)
                {
                    this.m_lstConfiguration = new List<Child<Configuration, LinkContainer.Update>>();
                }
                foreach (ObjectBase obj in base["NodalBody"])
                {
                    InstanceContainer container = obj as InstanceContainer;
                    Document3D document = container.Instance.Assembly.OriginalDocument;
                    document.AddAssembly(container.Instance.Assembly);
                }
                foreach (ObjectBase obj in base["SubSystem"])
                {
                    InstanceContainer container = obj as InstanceContainer;
                    Document3D document = container.Instance.Assembly.OriginalDocument;
                    document.AddAssembly(container.Instance.Assembly);
                }
                // Body holds other body kinds too, so unlike the NodalBody and SubSystem loops
                // this one skips objects that are not containers.
                foreach (ObjectBase obj in base["Body"])
                {
                    InstanceContainer container = obj as InstanceContainer;
                    if (container != null)
                    {
                        Document3D document = container.Instance.Assembly.OriginalDocument;
                        document.AddAssembly(container.Instance.Assembly);
                    }
                }
                // Keeps the first configuration of each name. For names [A, B, A, A], i=0 marks
                // indices 2 and 3, and i=2 finds 3 already marked; removing 3 and then 2 from the
                // end leaves [A, B]. Removing in descending order keeps the lower indices valid.
                if (m_lstConfiguration.Count > 1)
                {
                    List<int> list = new List<int>();
                    for (int i = 0; i < this.Configurations.Length; i++)
                    {
                        string configName = this.Configurations[i].ConfigName;
                        for (int j = i + 1; j < this.Configurations.Length; j++)
                        {
                            string strB = this.Configurations[j].ConfigName;
                            if (configName.Equals(strB) && (list.FindIndex(p => p == j) == -1))
                            {
                                list.Add(j);
                            }
                        }
                    }
                    list.Sort();
                    for (int i = list.Count - 1; i >= 0; i--)
                    {
                        m_lstConfiguration.RemoveAt(list[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        public override void PostOpenDocumentAfterHookEvent()
        {
            this.PostOpenDocumentAfterHookEventForNodalBody(this);
        }

        /// <summary>
        /// Passes the event to each subsystem's original document first (which repeats this for its
        /// own contents when it is a DocumentAnalysis), then to each nodal body container.
        /// </summary>
        private void PostOpenDocumentAfterHookEventForNodalBody(Document3D docCur)
        {
            foreach (ObjectBase ob in docCur["SubSystem"])
            {
                Document document = (ob as InstanceContainer).Instance.Assembly.OriginalDocument;
                document.PostOpenDocumentAfterHookEvent();
            }
            foreach (ObjectBase ob in docCur["NodalBody"])
            {
                InstanceContainer container = ob as InstanceContainer;
                container.PostOpenDocumentAfterHookEvent();
            }
        }

        /// <summary>
        /// After the base clear, destroys the gravity object, destroys and removes all
        /// configurations (with a history snapshot), empties the scenario map and drops the active
        /// configuration.
        /// </summary>
        protected override void ClearDocument()
        {
            base.ClearDocument();
            if (this.Gravity != null)
            {
                this.Gravity.DestroyObject();
            }
            this.ClearConfiguration();
            if (this.m_dicSimulationScenarioToActive != null)
            {
                this.m_dicSimulationScenarioToActive.Clear();
            }
            this.m_scActive = null;
        }

        public Configuration[] Configurations
        {
            // Builds a new array on each call; callers must handle null for an empty list.
            get
            {
                if (this.m_lstConfiguration.Count == 0)
                {
                    return null;
                }
                Configuration[] configurationArray = new Configuration[this.m_lstConfiguration.Count];
                for (int i = 0; i < this.m_lstConfiguration.Count; i++)
                {
                    configurationArray[i] = (Configuration)this.m_lstConfiguration[i];
                }
                return configurationArray;
            }
            // Records history, then replaces the whole list with new Child links for the given
            // configurations in the given order.
            set
            {
                this.DocumentSimpleValueModifiedForConfiguration();
                this.m_lstConfiguration.Clear();
                foreach (Configuration configuration in value)
                {
                    Child<Configuration, LinkContainer.Update> child = new Child<Configuration, LinkContainer.Update>(this, configuration);
                    this.m_lstConfiguration.Add(child);
                }
            }
        }

        /// <summary>
        /// Counts the configurations whose simulation type is MeshFreeLinearStatic; an empty list
        /// gives 0.
        /// </summary>
        public int CountOfMFLinearStaticSimulationConfigurations
        {
            get
            {
                int count = 0;
                Configuration[] configurations = this.Configurations;
                if (configurations != null)
                {
                    foreach (Configuration configuration in configurations)
                    {
                        if (configuration.TypeOfSimulation == Configuration.Simulation.MeshFreeLinearStatic)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        public Configuration ActiveSimulationConfiguration
        {
            get
            {
                return this.m_scActive;
            }
            // Null or the already active configuration is ignored. Otherwise the "SCMap" attribute
            // is updated: on first use it is created with the value under the empty-string key.
            // Later, when "ActiveMode" exists, the value goes under that mode's key, or under the
            // empty key if the map lacks that mode; without "ActiveMode" the map is left as is.
            set
            {
                if ((value != null) && (this.m_scActive != value))
                {
                    if (!base.Attributes.ContainsKey("SCMap"))
                    {
                        Dictionary<string, Configuration> dictionary = new Dictionary<string, Configuration>();
                        dictionary.Add(string.Empty, value);
                        base.Attributes.Add("SCMap", new AttributeValue<Dictionary<string, Configuration>>(dictionary));
                    }
                    else
                    {
                        Dictionary<string, Configuration> dicSCMap = (base.Attributes["SCMap"] as AttributeValue<Dictionary<string, Configuration>>).Value;
                        if (base.Attributes.ContainsKey("ActiveMode"))
                        {
                            string key = (base.Attributes["ActiveMode"] as AttributeValue<string>).Value;
                            if (!dicSCMap.ContainsKey(key))
                            {
                                key = string.Empty;
                            }
                            dicSCMap[key] = value;
                        }
                    }
                    IHistorySupport historySupport = this;
                    if (historySupport.HistoryManager != null)
                    {
                        UpdateAllItemInNavigatorAddon addon = historySupport.HistoryManager.GetAddon(typeof(UpdateAllItemInNavigatorAddon)) as UpdateAllItemInNavigatorAddon;
                        UpdateSimulationConfigurationAddon addon2 = historySupport.HistoryManager.GetAddon(typeof(UpdateSimulationConfigurationAddon)) as UpdateSimulationConfigurationAddon;
                        IUpdateDocAddOn[] addOns = new IUpdateDocAddOn[] { addon, addon2 };
                        // History is recorded with a null previous value, along with the navigator
                        // and configuration addons, before the field changes.
                        DocumentSimpleValueModifiedEvent<Configuration>.DocumentSimpleValueModified(this, this, "m_scActive", null, addOns);
                    }
                    this.m_scActive = value;
                }
            }
        }

        /// <summary>
        /// Builds a new Scenario-keyed dictionary on each access; two links to the same scenario
        /// would make Add throw, which AddToActiveSimulationScenarioMap prevents.
        /// </summary>
        private Dictionary<Scenario, bool> ActiveSimulationScenarioMap
        {
            get
            {
                Dictionary<Scenario, bool> dictionary = new Dictionary<Scenario, bool>();
                foreach (Link<Scenario, LinkContainer.None, LinkContainer.Update, LinkContainer.None> link in this.m_dicSimulationScenarioToActive.Keys)
                {
                    dictionary.Add(link.Object, this.m_dicSimulationScenarioToActive[link]);
                }
                return dictionary;
            }
        }

        /// <summary>
        /// Plain field access with no history event and no Modified flag.
        /// </summary>
        public bool UseIncrementTime
        {
            get
            {
                return this.m_IncrementTime;
            }
            set
            {
                this.m_IncrementTime = value;
            }
        }

        public double IncrementTime
        {
            get
            {
                return this.m_dIncrementTime;
            }
            set
            {
                this.m_dIncrementTime = value;
            }
        }

        /// <summary>
        /// The setter raises the link-child modified event before the link changes, so the old
        /// gravity is still in place when the event is raised.
        /// </summary>
        public Gravity Gravity
        {
            get
            {
                return (Gravity)this.m_gravity;
            }
            set
            {
                DocumentLinkChildModifiedEvent.DocumentLinkChildModified(this, this, "m_gravity");
                this.m_gravity.Object = value;
            }
        }

        public override double IconSize
        {
            // The base value is written only when it changes, but the gravity icon is redrawn on
            // every assignment, provided a gravity is present.
            set
            {
                if (base.IconSize != value)
                {
                    base.IconSize = value;
                }
                if ((this.m_gravity != null) && (this.Gravity != null))
                {
                    ((IDrawIcon)this.Gravity).ReDraw();
                }
            }
        }
    }
}
