/*
 * Holds the settings for one simulation run (analysis type, solver options, step counts, file
 * paths and one parameter object per analysis kind) together with linked model objects that are
 * disabled or picked for nodal output, and named toolkit settings. Each public setter marks the
 * object modified before storing into a private auto-property, and the public wrappers carry the
 * XML element names. A constructed instance gets its defaults from InitializeConfig. An instance
 * read back from storage passes through OnDeserialization, which fills missing parts, migrates
 * legacy fields by the opening file version and registers the instance in a static list that
 * GetNewConfigurationList hands out and ClearNewConfigurationList empties. Clone and Replace move
 * settings between configurations, and IEnableManager queries are answered from the disable set.
 */
namespace IXRANEX.Managed.Simulation
{
    using System; 
    using System.Xml.Serialization;
    using System.IO;
    using IXRANEX.Managed.Collections;
    using IXRANEX.Managed.Serialization;
    using IXRANEX.Managed.DAFUL;
    using System.Collections.Generic;
    using System.Linq;
    using IXRANEX.Managed.Utility;

    /// <summary>
    /// The link collections and Child holders below are all constructed with this instance as their
    /// owner, and LinkRequestUpdate prunes the two entity sets when a linked object is being
    /// removed.
    /// </summary>
    [Serializable()]
    public class Configuration : LinkContainer, IEnableManager
    {
        /// <summary>
        /// Shared by every instance: each configuration that reaches the registration step in
        /// OnDeserialization is appended here. GetNewConfigurationList reads it when the document
        /// has no configuration array, and ClearNewConfigurationList empties it.
        /// </summary>
        private static List<Configuration> g_lstNewConfiguration = new List<Configuration>();
        /// <summary>
        /// Reached only through the obsolete UseMeshFreeAllBodySettings property; nothing else in
        /// the class reads it.
        /// </summary>
        [Obsolete]
        private bool m_bUseMeshFreeAllBodySettings = false;
        [Obsolete]
        private MeshFreeAnalysisLevelGroup m_MeshFreeAnalysisLevelGroup = null;
        /// <summary>
        /// Legacy link lists. When OnDeserialization finds one filled, it wraps it into the
        /// matching LinkListCollection and then sets the field back to null, so the wrapping
        /// happens once.
        /// </summary>
        [Obsolete]
        private List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>> m_lstLnkDisable = null;
        [Obsolete]
        private List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>> m_lstNodalOutput = null;

        /// <summary>
        /// Objects held here are reported as disabled by IsEnabled. SetEnable, DisableKeys and
        /// LinkRequestUpdate change its contents.
        /// </summary>
        [ReservableDestroyAttribute()]
        private LinkListCollection<ObjectBase, Link<ObjectBase, None, Update, None>, List<Link<ObjectBase, None, Update, None>>> m_DisableCollection;
        /// <summary>
        /// Entities chosen for nodal output. AddNodalOutputEntity and ClearNodalOutputEntity change
        /// it without calling SetModified.
        /// </summary>
        [ReservableDestroyAttribute()]
        private LinkListCollection<ObjectBase, Link<ObjectBase, None, Update, None>, List<Link<ObjectBase, None, Update, None>>> m_NodalOutputCollection;
        /// <summary>
        /// Wraps the extra configuration collection in a Child owned by this configuration.
        /// ExtraConfigs reads and writes its Object.
        /// </summary>
        private Child<ConfigurationExtraCollection, LinkContainer.Update> m_ExtraConfigs;
        /// <summary>
        /// Legacy plain dictionary of toolkit settings. OnDeserialization copies its entries into
        /// m_dicChildToolkitSetting, and GetNewConfigurationList copies any keys still missing and
        /// then sets it to null.
        /// </summary>
        [Obsolete()]
        private Dictionary<string, ToolKitSettingBase> m_dicToolkitSetting = null;

        /// <summary>
        /// Current toolkit settings, keyed by name. Each value wraps the setting in a Child owned
        /// by this configuration; Clone fills a clone's dictionary with XML copies, while
        /// PostDeserialize wraps the same setting objects.
        /// </summary>
        private Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>> m_dicChildToolkitSetting = null;

        /// <summary>
        /// Zero after construction. InitializeConfig sets 3, and OnDeserialization replaces a 0
        /// with 3 even when the rest of its repairs fail.
        /// </summary>
        private int m_nAccuracyOfGMS;

        /// <summary>
        /// One skip mode per analysis kind. For older files, the version branch in
        /// OnDeserialization derives them from the single obsolete SkipAnalysisType.
        /// </summary>
        Configuration.SkipAnalysis m_DynamicSkipAnalysisType;
        Configuration.SkipAnalysis m_StaticSkipAnalysisType;
        Configuration.SkipAnalysis m_InitialSkipAnalysisType;
        Configuration.SkipAnalysis m_EigenvalueSkipAnalysisType;
        Configuration.SkipAnalysis m_ThermalSkipAnalysisType;
        Configuration.RecordOfStressStrain m_RecordOfStressStrain;
        private bool m_bTreatAsModalForEFModalBodyResult;

        /// <summary>
        /// Created in the constructor without an Object. InitializeConfig and OnDeserialization
        /// supply an AttributeCollection when none is present.
        /// </summary>
        private Child<AttributeCollection, Update> m_attrs;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor and runs it before assigning
        /// elements, so what is built here only acts as a default that stored elements overwrite.
        /// The dynamic, static and simulation parameter objects stay null until InitializeConfig or
        /// deserialization supplies them, and Replace needs them.
        /// </summary>
        public Configuration()
        {
            m_DisableCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(this);
            m_NodalOutputCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(this);
            m_ExtraConfigs = new Child<ConfigurationExtraCollection, LinkContainer.Update>(this);
            m_ExtraConfigs.Object = new ConfigurationExtraCollection();
            m_dicChildToolkitSetting = new Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>>();
            // Both arrays have seven slots. InitializeCheckedLevel writes indexes 0 to 6, so it
            // relies on this length.
            CheckedLevel = new bool[7];
            CriterionValue = new double[7];
            // Leaves only index 1 checked: {false, true, false, false, false, false, false}.
            // CriterionValue stays all 0.0.
            InitializeCheckedLevel();
            UseLocalRefinement = false;
            EigenvalueAnalysisParameter = new AnalysisParameterEigenvalue();
            EigenvalueAnalysisParameter.TypeForAnalysis = AnalysisParameterEigenvalue.AnalysisType.Count;
            EigenvalueAnalysisParameter.EigenParameter = new EigenvalueAnalysisParameter();
            // Both the eigen parameter and its wrapper get this configuration as owner.
            // OnDeserialization repeats this for objects that come from storage.
            EigenvalueAnalysisParameter.EigenParameter.OwnerLinkContainer = this;
            EigenvalueAnalysisParameter.OwnerLinkContainer = this;
            ThermalAnalysisParameter = new AnalysisParameterThermal();
            ThermalAnalysisParameter.UseSteadyStateAnalysis = false;
            ThermalAnalysisParameter.OwnerLinkContainer = this;
            // Object is not set here. InitializeConfig fills it when Attributes reads null.
            m_attrs = new Child<AttributeCollection, LinkContainer.Update>(this);
        }

        [Obsolete()]
        public bool UseMeshFreeAllBodySettings
        {
            get { return this.m_bUseMeshFreeAllBodySettings; }
            set { this.m_bUseMeshFreeAllBodySettings = value; }
        }

        [Obsolete()]
        public MeshFreeAnalysisLevelGroup MeshFreeAnalysisLevelGroup
        {
            get { return this.m_MeshFreeAnalysisLevelGroup; }
            set
            {
                // Rejects null with a plain Exception, although the getter can still return null
                // because the field starts out null.
                if (value == null)
                    throw new Exception("The Analysis Level Group object is null.");
                this.m_MeshFreeAnalysisLevelGroup = value;
            }
        }

        /// <summary>
        /// 해제요소의 Key
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private List<nuint> DisableKeys
        {
            // Builds a new list of the Key of each non-null entry, so changing the returned list
            // does not touch the collection.
            get
            {
                List<nuint> lstKeys = new List<nuint>();
                foreach (var ob in m_DisableCollection)
                {
                    if (ob == null)
                        continue;
                    lstKeys.Add(ob.Key);
                }
                return lstKeys;
            }
            // Marks the configuration modified, clears the set, then looks up and adds each key's
            // object in the given order. An empty list leaves the set empty.
            set
            {
                SetModified();
                m_DisableCollection.Clear();
                foreach (var Key in value)
                {
                    ObjectBase ob = ObjectBase.GetObjectByKey(Key);
                    m_DisableCollection.Add(ob);
                }
            }
        }

        /// <summary>
        /// Nodal Output의 Key
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private List<nuint> NodalOutputKeys
        {
            // Works the same way as DisableKeys, over the nodal output set.
            get
            {
                List<nuint> lstKeys = new List<nuint>();
                foreach (var ob in m_NodalOutputCollection)
                {
                    lstKeys.Add(ob.Key);
                }
                return lstKeys;
            }
            set
            {
                SetModified();
                m_NodalOutputCollection.Clear();
                foreach (var Key in value)
                {
                    ObjectBase ob = ObjectBase.GetObjectByKey(Key);
                    m_NodalOutputCollection.Add(ob);
                }
            }
        }

        /// <summary>
        /// Pattern used throughout the class: a private auto-property holds the value, and a public
        /// wrapper carries the XmlElement name and calls SetModified in its setter. Code inside the
        /// class that writes the private property directly, as InitializeConfig and Replace do,
        /// does not mark the object modified.
        /// </summary>
        private string Name
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("Name")]
        public string ConfigName
        {
            get
            {
                return Name;
            }
            set
            {
                // SetModified runs even when the new value equals the old one. Only the setters
                // that return early on equal values skip it.
                SetModified();
                Name = value;
            }
        }

        private bool OutOfCore
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("OutOfCore")]
        public bool UseOutOfCore
        {
            get
            {
                return OutOfCore;
            }
            set
            {
                SetModified();
                OutOfCore = value;
            }
        }

        /// <summary>
        /// Analytic = 1, FiniteDifference = 2
        /// </summary>
        private Jacobian JacobianType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("JacobianType")]
        public Jacobian TypeOfJacobian
        {
            get
            {
                return JacobianType;
            }
            set
            {
                SetModified();
                JacobianType = value;
            }
        }

        private TreatmentOfNonContactEntity TreatmentOfNonContactEntityType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("TreatmentOfNonContactEntityType")]
        public TreatmentOfNonContactEntity TypeOfTreatmentOfNonContactEntity
        {
            get
            {
                return TreatmentOfNonContactEntityType;
            }
            set
            {
                SetModified();
                TreatmentOfNonContactEntityType = value;
            }
        }

        private MemoryOptimization MemoryOptimizationType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("MemoryOptimizationType")]
        public MemoryOptimization TypeOfMemoryOptimization
        {
            get
            {
                return MemoryOptimizationType;
            }
            set
            {
                SetModified();
                MemoryOptimizationType = value;
            }
        }

        private LinearSolver LinearSolverType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("LinearSolverType")]
        public LinearSolver TypeOfLinearSolver
        {
            get
            {
                return LinearSolverType;
            }
            set
            {
                SetModified();
                LinearSolverType = value;
            }
        }

        /// <summary>
        /// BUG 4541. 3=default
        /// </summary>
        public int AccuracyOfGMS
        {
            get { return m_nAccuracyOfGMS; }
            set
            {
                // Equal values return without SetModified. Example: on a fresh instance the field
                // is 0, so InitializeConfig's assignment of 3 does mark the object modified, while
                // a second assignment of 3 does not.
                if (this.m_nAccuracyOfGMS == value)
                    return;

                SetModified();
                m_nAccuracyOfGMS = value;
            }
        }

        private NodalCoordinate NodalCoordinateType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("NodalCoordinateType")]
        public NodalCoordinate TypeOfNodalCoordinate
        {
            get
            {
                return NodalCoordinateType;
            }
            set
            {
                SetModified();
                NodalCoordinateType = value;
            }
        }

        private LinearProblem JacobianEvalOption
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("JacobianEvalOption")]
        public LinearProblem JacobianOption
        {
            get
            {
                return JacobianEvalOption;
            }
            set
            {
                SetModified();
                JacobianEvalOption = value;
            }
        }

        private uint DynamicSimulationStep
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("DynamicSimulationStep")]
        public uint StepOfDynamicSimulation
        {
            get
            {
                return DynamicSimulationStep;
            }
            set
            {
                // As with the static step and the skip types, an unchanged value returns before
                // SetModified.
                if (value == DynamicSimulationStep)
                    return;

                SetModified();
                DynamicSimulationStep = value;
            }
        }

        private uint StaticSimulationStep
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("StaticSimulationStep")]
        public uint StepOfStaticSimulation
        {
            get
            {
                return StaticSimulationStep;
            }
            set
            {
                if (value == StaticSimulationStep)
                    return;

                SetModified();
                StaticSimulationStep = value;
            }
        }

        private uint NumOfCore
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("NumOfCore")]
        public uint NumberOfCore
        {
            get
            {
                return NumOfCore;
            }
            set
            {
                SetModified();
                NumOfCore = value;
            }
        }


        private bool IsUseMotionStep
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IsUseMotionStep")]
        public bool UseMotionStep
        {
            get
            {
                return IsUseMotionStep;
            }
            set
            {
                SetModified();
                IsUseMotionStep = value;
            }
        }


        private uint MotionStepForPositionAnalysis
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("MotionStepForPositionAnalysis")]
        public uint MotionStepForPositionAnaly
        {
            get
            {
                return MotionStepForPositionAnalysis;
            }
            set
            {
                SetModified();
                MotionStepForPositionAnalysis = value;
            }
        }

        private bool IncludeStatic
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IncludeStatic")]
        public bool IsIncludeStatic
        {
            get
            {
                return IncludeStatic;
            }
            set
            {
                SetModified();
                IncludeStatic = value;
            }
        }

        private bool IncludeEigenvalue
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IncludeEigenvalue")]
        public bool IsIncludeEigenvalue
        {
            get
            {
                return IncludeEigenvalue;
            }
            set
            {
                SetModified();
                IncludeEigenvalue = value;
            }
        }

        private bool IncludeThermal
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IncludeThermal")]
        public bool IsIncludeThermal
        {
            get
            {
                return IncludeThermal;
            }
            set
            {
                SetModified();
                IncludeThermal = value;
            }
        }    

        private bool AppendDateTime
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("AppendDateTime")]
        public bool AppendedDateTime
        {
            get
            {
                return AppendDateTime;
            }
            set
            {
                SetModified();
                AppendDateTime = value;
            }
        }

        private Simulation SimulationType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("SimulationType")]
        public Simulation TypeOfSimulation
        {
            get
            {
                return SimulationType;
            }
            set
            {
                SetModified();
                SimulationType = value;
            }
        }

        /// <summary>
        /// Read only by the version migration in OnDeserialization, which copies or maps it into
        /// the per-analysis skip properties.
        /// </summary>
        [Obsolete()]
        private SkipAnalysis SkipAnalysisType
        {
            get;
            set;
        }

        public SkipAnalysis TypeOfDynamicSkipAnalysis
        {
            get
            {
                return this.m_DynamicSkipAnalysisType;
            }
            set
            {
                // On a fresh instance every skip field is SkipAnalysis.None (enum value 0). So
                // InitializeConfig's assignment of None returns here, while PosVelAcc passes and
                // calls SetModified.
                if (this.m_DynamicSkipAnalysisType == value)
                    return;

                SetModified();
                this.m_DynamicSkipAnalysisType = value;
            }
        }
        public SkipAnalysis TypeOfStaticSkipAnalysis
        {
            get
            {
                return this.m_StaticSkipAnalysisType;
            }
            set
            {
                if (this.m_StaticSkipAnalysisType == value)
                    return;

                SetModified();
                this.m_StaticSkipAnalysisType = value;
            }
        }
        public SkipAnalysis TypeOfInitialSkipAnalysis
        {
            get
            {
                return this.m_InitialSkipAnalysisType;
            }
            set
            {
                if (this.m_InitialSkipAnalysisType == value)
                    return;

                SetModified();
                this.m_InitialSkipAnalysisType = value;
            }
        }
        public SkipAnalysis TypeOfEigenvalueSkipAnalysis
        {
            get
            {
                return this.m_EigenvalueSkipAnalysisType;
            }
            set
            {
                if (this.m_EigenvalueSkipAnalysisType == value)
                    return;

                SetModified();
                this.m_EigenvalueSkipAnalysisType = value;
            }
        }
        public SkipAnalysis TypeOfThermalSkipAnalysis
        {
            get
            {
                return this.m_ThermalSkipAnalysisType;
            }
            set
            {
                if (this.m_ThermalSkipAnalysisType == value)
                    return;

                SetModified();
                this.m_ThermalSkipAnalysisType = value;
            }
        }

        public RecordOfStressStrain RecordOfStressStrainType
        {
            get
            {
                return this.m_RecordOfStressStrain;
            }
            set
            {
                if (this.m_RecordOfStressStrain == value)
                    return;

                SetModified();
                this.m_RecordOfStressStrain = value;
            }
        }

        public bool TreatAsModalForEFModalBodyResult
        {
            get
            {
                return this.m_bTreatAsModalForEFModalBodyResult;
            }
            set
            {
                if (this.m_bTreatAsModalForEFModalBodyResult == value)
                    return;

                SetModified();
                this.m_bTreatAsModalForEFModalBodyResult = value;
            }
        }
        private bool ShowAdvancedOption
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("ShowAdvancedOption")]
        public bool ShowHideAdvancedOption
        {
            get
            {
                return ShowAdvancedOption;
            }
            set
            {
                SetModified();
                ShowAdvancedOption = value;
            }
        }

        private string ResultPath
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("ResultPath")]
        public string ResultFilePath
        {
            get
            {
                return ResultPath;
            }
            set
            {
                SetModified();
                ResultPath = value;
            }
        }

        private bool SolvingSpeedOption
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("SolvingSpeedOption")]
        public bool UseSolvingSpeedOption
        {
            get
            {
                return SolvingSpeedOption;
            }
            set
            {
                SetModified();
                SolvingSpeedOption = value;
            }
        }

        private bool AutoSolverProgressBar
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("AutoSolverProgressBar")]
        public bool UseAutoSolverProgressBar
        {
            get
            {
                return AutoSolverProgressBar;
            }
            set
            {
                SetModified();
                AutoSolverProgressBar = value;
            }
        }

        private bool SynchronizeMaximumStepSize
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("SynchronizeMaximumStepSize")]
        public bool SynchronizeMaxStepSize
        {
            get
            {
                return SynchronizeMaximumStepSize;
            }
            set
            {
                SetModified();
                SynchronizeMaximumStepSize = value;
            }
        }

        private bool IsUseImportICF
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IsUseImportICF")]
        public bool UseImportICF
        {
            get
            {
                return IsUseImportICF;
            }
            set
            {
                SetModified();
                IsUseImportICF = value;
            }
        }


        private string ImportICFPath
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("ImportICFPath")]
        public string ImportICFFilePath
        {
            get
            {
                return ImportICFPath;
            }
            set
            {
                SetModified();
                ImportICFPath = value;
            }
        }

        private bool IsUseExportICF
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IsUseExportICF")]
        public bool UseExportICF
        {
            get
            {
                return IsUseExportICF;
            }
            set
            {
                SetModified();
                IsUseExportICF = value;
            }
        }


        private string ExportICFPath
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("ExportICFPath")]
        public string ExportICFFilePath
        {
            get
            {
                return ExportICFPath;
            }
            set
            {
                SetModified();
                ExportICFPath = value;
            }
        }

        private int LevelOfFlexibleBodyForSuperSolver
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("LevelOfFlexibleBodyForSuperSolver")]
        public int FlexibleBodyLevelForSuperSolver
        {
            get
            {
                return LevelOfFlexibleBodyForSuperSolver;
            }
            set
            {
                SetModified();
                LevelOfFlexibleBodyForSuperSolver = value;
            }
        }
    
        private bool IsUsePLT
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("IsUsePLT")]
        public bool UsePLT
        {
            get
            {
                return IsUsePLT;
            }
            set
            {
                SetModified();
                IsUsePLT = value;
            }
        }


        private uint SimulationStepPLT
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("SimulationStepPLT")]
        public uint SimulationStepForPLT
        {
            get
            {
                return SimulationStepPLT;
            }
            set
            {
                SetModified();
                SimulationStepPLT = value;
            }
        }

        /// <summary>
        /// Null until InitializeConfig runs or deserialization supplies it. Replace dereferences it
        /// on both configurations.
        /// </summary>
        private AnalysisParameterDynamic DynamicAnalysisParameter
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("DynamicAnalysisParameter")]
        public AnalysisParameterDynamic ParameterOfDynamicAnalysis
        {
            get
            {
                return DynamicAnalysisParameter;
            }
            set
            {
                // No owner is assigned here. InitializeConfig and OnDeserialization set
                // OwnerLinkContainer on the parameter objects they handle.
                SetModified(); 
                DynamicAnalysisParameter = value;
            }
        }
        private AnalysisParameterStatic StaticAnalysisParameter
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("StaticAnalysisParameter")]
        public AnalysisParameterStatic ParameterOfStaticAnalysis
        {
            get
            {
                return StaticAnalysisParameter;
            }
            set
            {
                SetModified();
                StaticAnalysisParameter = value;
            }
        }
        private AnalysisParameterEigenvalue EigenvalueAnalysisParameter
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("EigenvalueAnalysisParameter")]
        public AnalysisParameterEigenvalue ParameterOfEigenvalueAnalysis
        {
            get
            {
                return EigenvalueAnalysisParameter;
            }
            set
            {
                SetModified();
                EigenvalueAnalysisParameter = value;
            }
        }
        private AnalysisParameterThermal ThermalAnalysisParameter
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("ThermalAnalysisParameter")]
        public AnalysisParameterThermal ParameterOfThermalAnalysis
        {
            get
            {
                return ThermalAnalysisParameter;
            }
            set
            {
                SetModified();
                ThermalAnalysisParameter = value;
            }
        }

        /// <summary>
        /// Returns an array snapshot. LinkRequestUpdate loops over this snapshot while removing
        /// from the collection, so the removal does not alter the sequence being iterated.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ObjectBase[] DisableEntities
        {
            get
            {
                return m_DisableCollection.ToArray();
            }
        }

        /// <summary>
        /// A snapshot like DisableEntities. PostDeserialize and LinkRequestUpdate iterate it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ObjectBase[] NodalOutputEntities
        {
            get
            {
                return m_NodalOutputCollection.ToArray();
            }
        }

        private SimulationParameter SimulationParameter
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("SimulationParameter")]
        public SimulationParameter SimulationParam
        {
            get
            {
                return SimulationParameter;
            }
            set
            {
                SetModified();
                SimulationParameter = value;
            }
        }

        public ConfigurationExtraCollection ExtraConfigs
        {
            get
            {
                return m_ExtraConfigs.Object;
            }
            // Unlike the other setters, this one does not call SetModified. It only replaces the
            // object held by the Child.
            set
            {
                m_ExtraConfigs.Object = value;
            }
        }



        private string GINFFilePath
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("GINFFilePath")]
        public string GINFPath
        {
            get
            {
                return GINFFilePath;
            }
            set
            {
                SetModified();
                GINFFilePath = value;
            }
        }


        private int GeometryPrecisionLevel
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("GeometryPrecisionLevel")]
        public int LevelOfGeometryPrecision
        {
            get
            {
                return GeometryPrecisionLevel;
            }
            set
            {
                SetModified();
                GeometryPrecisionLevel = value;
            }
        }

        private Criterion CriterionType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("CriterionType")]
        public Criterion TypeOfCriterion
        {
            get
            {
                return CriterionType;
            }
            set
            {
                SetModified();
                CriterionType = value;
            }
        }

        private CriterionSub CriterionSubType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("CriterionSubType")]
        public CriterionSub SubTypeOfCriterion
        {
            get
            {
                return CriterionSubType;
            }
            set
            {
                SetModified();
                CriterionSubType = value;
            }
        }

        private MeshDataForOutput MeshDataForOutputType
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("MeshDataForOutputType")]
        public MeshDataForOutput TypeOfMeshDataForOutput
        {
            get
            {
                return MeshDataForOutputType;
            }
            set
            {
                SetModified();
                MeshDataForOutputType = value;
            }
        }

        private string UserTetraPath
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("UserTetraPath")]
        public string UserTetraFilePath
        {
            get
            {
                return UserTetraPath;
            }
            set
            {
                SetModified();
                UserTetraPath = value;
            }
        }

        /// <summary>
        /// Seven flags, created in the constructor and restored by OnDeserialization when missing.
        /// The public setter accepts an array of any length.
        /// </summary>
        private bool[] CheckedLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Serialized as an XML array named CheckedLevel whose items are named Checked.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("Checked")]
        [System.Xml.Serialization.XmlArray("CheckedLevel")]
        public bool[] CheckedLevelArray
        {
            get
            {
                return CheckedLevel;
            }
            set
            {
                SetModified();
                CheckedLevel = value;
            }
        }

        /// <summary>
        /// Seven values, all 0.0 until assigned. Serialized as an XML array CriterionValue with
        /// Value items.
        /// </summary>
        private double[] CriterionValue
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlArrayItem("Value")]
        [System.Xml.Serialization.XmlArray("CriterionValue")]
        public double[] CriterionVal
        {
            get
            {
                return CriterionValue;
            }
            set
            {
                SetModified();
                CriterionValue = value;
            }
        }

        private bool UseLocalRefinement
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlElement("UseLocalRefinement")]
        public bool IsUseLocalRefinement
        {
            get
            {
                return UseLocalRefinement;
            }
            set
            {
                SetModified();
                UseLocalRefinement = value;
            }
        }

        /// <summary>
        /// Private and ignored by XML. PostDeserialize reads another configuration's dictionary
        /// through it, which is allowed within the same class.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>> ToolKitSettings
        {
            get { return this.m_dicChildToolkitSetting; }
        }

        /// <summary>
        /// Sets indexes 0 to 6 to false and then index 1 to true. Any array shorter than seven
        /// slots throws IndexOutOfRangeException here.
        /// </summary>
        private void InitializeCheckedLevel()
        {
            for (int nIx = 0; nIx < 7; nIx++)
            {
                this.CheckedLevel[nIx] = false;
            }

            this.CheckedLevel[1] = true;
        }

        /// <summary>
        /// Builds new dynamic, static, thermal and simulation parameter objects owned by this
        /// configuration and writes the scalar defaults, mostly through the private properties so
        /// that SetModified is not called. It does not touch the entity sets, the level arrays,
        /// toolkit settings or the eigenvalue parameter. strName becomes the configuration name.
        /// </summary>
        public void InitializeConfig(string strName)
        {
            AnalysisParameterDynamic dynamic = new AnalysisParameterDynamic();
            dynamic.ConvergenceErrorTolerance = 0.001;
            dynamic.NumericalDampingValue = 1;
            dynamic.InitialStepSize = 0.0001;
            dynamic.MaximumStepSize = 0.01;
            dynamic.MinimumStepSize = 0.00000001;
            dynamic.StepFactorValue = 2;
            dynamic.MaximumConvergence = 10;
            dynamic.OwnerLinkContainer = this;
            // The static defaults differ from the dynamic ones in MaximumStepSize (1 against 0.01)
            // and add solving and Jacobian options. The thermal defaults repeat the dynamic step
            // values.
            DynamicAnalysisParameter = dynamic;

            AnalysisParameterStatic stati = new AnalysisParameterStatic();
            stati.ConvergenceErrorTolerance = 0.001;
            stati.NumericalDampingValue = 1;
            stati.InitialStepSize = 0.0001;
            stati.MaximumStepSize = 1;
            stati.MinimumStepSize = 0.00000001;
            stati.StepFactorValue = 2;
            stati.MaximumConvergence = 10;
            stati.MaximumInterGlobalLoop = 1000;
            stati.TypeOfJacobianEval = AnalysisParameterStatic.JacobianEvaluationType.EveryTime;
            stati.OutputFileFlag = false;
            stati.UseLinearAnalysis = true;
            stati.UseNonLinearAnalysisWithoutRigidMode = true;
            stati.TypeForSolving = AnalysisParameterStatic.SolvingType.UseStaticAnalysis;
            stati.OwnerLinkContainer = this;
            StaticAnalysisParameter = stati;

            AnalysisParameterThermal thermal = new AnalysisParameterThermal();
            thermal.ConvergenceErrorTolerance = 0.001;
            thermal.NumericalDampingValue = 1;
            thermal.InitialStepSize = 0.0001;
            thermal.MaximumStepSize = 0.01;
            thermal.MinimumStepSize = 0.00000001;
            thermal.StepFactorValue = 2;
            thermal.MaximumConvergence = 10;
            thermal.UseSteadyStateAnalysis = false;
            thermal.OwnerLinkContainer = this;
            ThermalAnalysisParameter = thermal;

            SimulationParameter sim = new SimulationParameter();
            sim.RelativeErrorValue = 0.0005;
            sim.RoundErrorOfRedundant = 1e-6;
            sim.TimeOfDynamicSimulation = 1.0;
            sim.TimeOfStaticSimulation = 0.0;
            sim.OwnerLinkContainer = this;
            SimulationParameter = sim;

            OutOfCore = false;
            JacobianType = Jacobian.ANA;
            TreatmentOfNonContactEntityType = TreatmentOfNonContactEntity.IgnoreInChainedSystem;
            MemoryOptimizationType = MemoryOptimization.SV;
            NumOfCore = 1;
            IsUseMotionStep = false;
            MotionStepForPositionAnalysis = 10;
            LinearSolverType = LinearSolver.AUTO;
            JacobianEvalOption = LinearProblem.EveryTime;
            NodalCoordinateType = NodalCoordinate.MOV;
            DynamicSimulationStep = 100;
            StaticSimulationStep = 1;
            IncludeStatic = false;
            IncludeEigenvalue = false;
            IncludeThermal = false;
            AppendDateTime = false;
            SimulationType = Simulation.Dynamic;
            // These go through the public setters, so only values that differ from the current
            // field call SetModified. On a fresh instance that means PosVelAcc.
            this.TypeOfDynamicSkipAnalysis = SkipAnalysis.None;
            this.TypeOfStaticSkipAnalysis = SkipAnalysis.PosVelAcc;
            this.TypeOfInitialSkipAnalysis = SkipAnalysis.None;
            this.TypeOfEigenvalueSkipAnalysis = SkipAnalysis.PosVelAcc;
            this.TypeOfThermalSkipAnalysis = SkipAnalysis.None;
            // Written to the fields directly, without SetModified.
            this.m_RecordOfStressStrain = RecordOfStressStrain.Write;
            this.m_bTreatAsModalForEFModalBodyResult = true;
            ShowAdvancedOption = false;
            SolvingSpeedOption = false;
            AutoSolverProgressBar = true;
            SynchronizeMaximumStepSize = true;
            Name = strName;
            IsUseImportICF = false;
            IsUseExportICF = false;
            ImportICFPath = String.Empty;
            ExportICFPath = String.Empty;
            LevelOfFlexibleBodyForSuperSolver = 0;//level1
            GINFFilePath = String.Empty;
            GeometryPrecisionLevel = 6;
            CriterionType = Criterion.Stress;
            CriterionSubType = CriterionSub.Region;
            MeshDataForOutputType = MeshDataForOutput.SOLID;
            UserTetraPath = String.Empty;
            IsUsePLT = false;
            SimulationStepPLT = 1;
            ResultPath = String.Empty;
            AccuracyOfGMS = 3;

            // The constructor already sets this object, so the branch only matters after
            // ExtraConfigs has been assigned null.
            if (this.ExtraConfigs == null)
                m_ExtraConfigs.Object = new ConfigurationExtraCollection();

            // Covers an instance built by the constructor, which creates m_attrs without setting
            // its Object.
            if (this.Attributes == null)
                this.Attributes = new AttributeCollection();
        }


        /// <summary>
        /// Base handling runs first. Then, only for LinkedObjectRemoving, the notifier is dropped
        /// from both the disable and nodal output sets, matched by reference.
        /// </summary>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);

            if (arg.Reason == NotifyReason.LinkedObjectRemoving)
            {
                // Iterating the array snapshot allows RemoveDisableEntity to change the collection
                // inside the loop.
                foreach (ObjectBase ob in DisableEntities)
                {
                    if (ob == objNotifier)
                        RemoveDisableEntity(ob);
                }

                foreach (ObjectBase ob in NodalOutputEntities)
                {
                    if (ob == objNotifier)
                        RemoveNodalOutputEntity(ob);
                }
            }
        }

        /// <summary>
        /// Uses the runtime type, so a subclass reads XML as its own type. The result is a new
        /// instance, or null when the deserialized object is not a Configuration, and this instance
        /// is left unchanged.
        /// </summary>
        public virtual Configuration DeserializeConfiguration(string strReader)
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            StringReader reader = new StringReader(strReader);

            return serializer.Deserialize(reader) as Configuration;
        }

        /// <summary>
        /// Repairs and upgrades a freshly loaded instance in a fixed order: base handling, entity
        /// sets, toolkit settings, missing defaults, legacy simulation types, registration in the
        /// static list, ownership, and version-based migration. All steps sit in one try block, so
        /// the first exception is written to Trace and skips every later step, except the
        /// AccuracyOfGMS repair after the catch.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            try
            {
                // Runs before any repair, so base deserialization work is finished before this
                // class inspects its own fields.
                base.OnDeserialization(sender);

                // A legacy list takes priority and replaces whatever collection is present. The
                // collection wraps the list passed to it.
                if (m_lstLnkDisable != null)
                {
                    this.m_DisableCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(this, m_lstLnkDisable);
                    m_lstLnkDisable = null;
                }
                else
                {
                    // The existing collection is kept when there is no legacy list.
                    if (this.m_DisableCollection == null)
                        this.m_DisableCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(this);
                }

                // Recreated without an Object. ExtraConfigs then returns whatever the Child holds
                // by default.
                if (this.m_ExtraConfigs == null)
                    this.m_ExtraConfigs = new Child<ConfigurationExtraCollection, Update>(this);

                if (m_dicChildToolkitSetting == null)
                    m_dicChildToolkitSetting = new Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>>();

                // Copies each legacy entry into a new Child owned by this configuration. A key
                // already present makes Dictionary.Add throw, which the catch below turns into a
                // Trace line, abandoning the remaining steps. The legacy dictionary is kept until
                // GetNewConfigurationList or ClearNewConfigurationList sets it to null.
                if (m_dicToolkitSetting != null)
                {
                    foreach (string strName in m_dicToolkitSetting.Keys)
                    {
                        this.m_dicChildToolkitSetting.Add(strName, new Child<ToolKitSettingBase, LinkContainer.Update>(this, m_dicToolkitSetting[strName]));
                    }
                }

                if (m_lstNodalOutput != null)
                {
                    this.m_NodalOutputCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(this, m_lstNodalOutput);
                    m_lstNodalOutput = null;
                }
                else
                {
                    // When there is neither a legacy list nor a collection, PLT output is also
                    // switched off with step 1, matching InitializeConfig.
                    if (this.m_NodalOutputCollection == null)
                    {
                        this.m_NodalOutputCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(this);
                        this.IsUsePLT = false;
                        this.SimulationStepPLT = 1;
                    }
                }

                // A zero precision level is replaced by 6, the InitializeConfig default.
                if (this.GeometryPrecisionLevel == 0)
                    this.GeometryPrecisionLevel = 6;

                // A missing array gets the default pattern with only index 1 checked.
                if (this.CheckedLevel == null)
                {
                    this.CheckedLevel = new bool[7];
                    InitializeCheckedLevel();
                }

                if (this.CriterionValue == null)
                    this.CriterionValue = new double[7];

                // Unlike the constructor, this also sets the Object, so Attributes is not null
                // afterwards.
                if (this.m_attrs == null)
                {
                    this.m_attrs = new Child<AttributeCollection, LinkContainer.Update>(this);
                    m_attrs.Object = new AttributeCollection();
                }

                if (this.CriterionValue == null)
                    this.CriterionValue = new double[7];

                // A zero motion step is replaced by 10, the InitializeConfig default.
                if (MotionStepForPositionAnalysis == 0)
                    MotionStepForPositionAnalysis = 10;

                // A missing eigenvalue parameter is rebuilt as in the constructor, but without
                // owners; those are assigned further down.
                if (EigenvalueAnalysisParameter == null)
                {
                    EigenvalueAnalysisParameter = new AnalysisParameterEigenvalue();
                    EigenvalueAnalysisParameter.TypeForAnalysis = AnalysisParameterEigenvalue.AnalysisType.Count;
                    EigenvalueAnalysisParameter.EigenParameter = new EigenvalueAnalysisParameter();
                }
                // Runs whether the eigen parameter came from storage or was just created.
                EigenvalueAnalysisParameter.EigenParameter.OnDeserializationAttribute();

                // When the thermal parameter is missing, the static solving type is forced to
                // UseStaticAnalysis, the thermal parameter gets the same step values as
                // InitializeConfig, and the non-contact treatment becomes None rather than the
                // InitializeConfig default IgnoreInChainedSystem.
                if (this.ThermalAnalysisParameter == null)
                {
                    if (this.StaticAnalysisParameter != null)
                    {
                        this.StaticAnalysisParameter.TypeForSolving = AnalysisParameterStatic.SolvingType.UseStaticAnalysis;
                    }

                    this.ThermalAnalysisParameter = new AnalysisParameterThermal();
                    ThermalAnalysisParameter.ConvergenceErrorTolerance = 0.001;
                    ThermalAnalysisParameter.NumericalDampingValue = 1;
                    ThermalAnalysisParameter.InitialStepSize = 0.0001;
                    ThermalAnalysisParameter.MaximumStepSize = 0.01;
                    ThermalAnalysisParameter.MinimumStepSize = 0.00000001;
                    ThermalAnalysisParameter.StepFactorValue = 2;
                    ThermalAnalysisParameter.MaximumConvergence = 10;
                    ThermalAnalysisParameter.UseSteadyStateAnalysis = false;
                    this.TreatmentOfNonContactEntityType = TreatmentOfNonContactEntity.None;
                }

                // MeshFreeLinearStatic is rewritten to Static with linear analysis off and
                // nonlinear analysis without rigid mode on. This requires a non-null
                // StaticAnalysisParameter. After this step, the version switch below never sees
                // MeshFreeLinearStatic.
                if (SimulationType == Simulation.MeshFreeLinearStatic)
                {
                    SimulationType = Simulation.Static;
                    StaticAnalysisParameter.UseLinearAnalysis = false;
                    StaticAnalysisParameter.UseNonLinearAnalysisWithoutRigidMode = true;
                }
                

                // Each deserialization of an instance appends it again. Entries stay in the list
                // until ClearNewConfigurationList runs.
                g_lstNewConfiguration.Add(this);

                // Stored parameter objects get this configuration as owner again. The thermal and
                // eigenvalue objects created above receive their owner here as well.
                if (this.DynamicAnalysisParameter != null)
                    this.DynamicAnalysisParameter.OwnerLinkContainer = this;
                if (this.StaticAnalysisParameter != null)
                    this.StaticAnalysisParameter.OwnerLinkContainer = this;
                if (this.EigenvalueAnalysisParameter != null)
                    this.EigenvalueAnalysisParameter.OwnerLinkContainer = this;
                if (this.EigenvalueAnalysisParameter.EigenParameter != null)
                    this.EigenvalueAnalysisParameter.EigenParameter.OwnerLinkContainer = this;
                if (this.ThermalAnalysisParameter != null)
                    this.ThermalAnalysisParameter.OwnerLinkContainer = this;
                if (this.SimulationParameter != null)
                    this.SimulationParameter.OwnerLinkContainer = this;

                // A zero redundancy round-off is replaced by 1e-6, the InitializeConfig default.
                if (this.SimulationParameter != null && 0 == this.SimulationParameter.RoundErrorOfRedundant)
                    this.SimulationParameter.RoundErrorOfRedundant = 1e-6;
#region redundant definition

                // Skipped when no opening file version is recorded. Otherwise the entry returned
                // by Peek is split on dots, and the first two parts are joined as digits. Example:
                // "62.1.3" gives "62" + "1" = 621, which passes the 621 check but not the 610
                // check.
                if (LoadSerializeContext.OpeningFileVersionInfo.Count != 0)
                {
                    string[] arVersion = LoadSerializeContext.OpeningFileVersionInfo.Peek().Split('.');
                    int nVersion = 0;
                    // A version string without dots yields 100, which is below both thresholds, so
                    // both migrations apply.
                    if (1 == arVersion.Length)
                        nVersion = 100;
                    else
                        nVersion = System.Convert.ToInt32(arVersion[0] + arVersion[1]);


                    // For versions up to 610, stress/strain recording is forced to Write through
                    // the setter.
                    if (nVersion <= 610)
                    {
                        this.RecordOfStressStrainType = RecordOfStressStrain.Write;
                    }

                    // For versions up to 621, the single legacy SkipAnalysisType is moved into the
                    // property for the current SimulationType. Dynamic, Pre and Thermal copy it
                    // unchanged, Static and Eigenvalue map it, and LinearStatic leaves everything
                    // as is. Any value outside the listed members throws, and the catch logs it.
                    if (nVersion <= 621)
                    {
                        if (this.SimulationType == Simulation.Dynamic)
                        {
                            this.TypeOfDynamicSkipAnalysis = this.SkipAnalysisType;
                        }
                        else if (this.SimulationType == Simulation.Pre)
                        {
                            this.TypeOfInitialSkipAnalysis = this.SkipAnalysisType;
                        }
                        else if (this.SimulationType == Simulation.Thermal)
                        {
                            this.TypeOfThermalSkipAnalysis = this.SkipAnalysisType;
                        }
                        else if (this.SimulationType == Simulation.Static)
                        {
                            // Static keeps PosVelAcc and VelAcc and turns None and Acc into
                            // VelAcc. Example: a legacy Acc becomes VelAcc. The eigenvalue branch
                            // below uses the same mapping.
                            switch (this.SkipAnalysisType)
                            {
                                case SkipAnalysis.None:
                                    this.TypeOfStaticSkipAnalysis = SkipAnalysis.VelAcc;
                                    break;
                                case SkipAnalysis.PosVelAcc:
                                    this.TypeOfStaticSkipAnalysis = SkipAnalysis.PosVelAcc;
                                    break;
                                case SkipAnalysis.VelAcc:
                                    this.TypeOfStaticSkipAnalysis = SkipAnalysis.VelAcc;
                                    break;
                                case SkipAnalysis.Acc:
                                    this.TypeOfStaticSkipAnalysis = SkipAnalysis.VelAcc;
                                    break;
                                default:
                                    throw new Exception();
                            }
                        }
                        else if (this.SimulationType == Simulation.Eigenvalue)
                        {
                            switch (this.SkipAnalysisType)
                            {
                                case SkipAnalysis.None:
                                    this.TypeOfEigenvalueSkipAnalysis = SkipAnalysis.VelAcc;
                                    break;
                                case SkipAnalysis.PosVelAcc:
                                    this.TypeOfEigenvalueSkipAnalysis = SkipAnalysis.PosVelAcc;
                                    break;
                                case SkipAnalysis.VelAcc:
                                    this.TypeOfEigenvalueSkipAnalysis = SkipAnalysis.VelAcc;
                                    break;
                                case SkipAnalysis.Acc:
                                    this.TypeOfEigenvalueSkipAnalysis = SkipAnalysis.VelAcc;
                                    break;
                                default:
                                    throw new Exception();
                            }
                        }
                        else if (this.SimulationType == Simulation.LinearStatic)
                        {
                        }
                        else
                            throw new Exception();
                    }
                }
#endregion
            }
            catch (Exception e)
            {
                // The full exception text goes to Trace, and loading continues without rethrowing.
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }

            // This sits outside the try block, so it runs even when an earlier repair threw.
            if (AccuracyOfGMS == 0)
                AccuracyOfGMS = 3;
        }

        /// <summary>
        /// Merges another configuration's linked data into this one. Disabled entities are added
        /// only when absent, and nodal output entities are added directly. Each toolkit key of
        /// config replaces this configuration's entry with a new Child that wraps the same setting
        /// object, so both configurations then share that setting instance.
        /// </summary>
        public void PostDeserialize(Configuration config)
        {
            foreach (ObjectBase ob in config.DisableEntities)
            {
                if (!m_DisableCollection.Contains(ob))
                    m_DisableCollection.Add(ob);
            }

            foreach (ObjectBase ob in config.NodalOutputEntities)
            {
                m_NodalOutputCollection.Add(ob);
            }

            // Removing an existing key before Add keeps Dictionary.Add from throwing on
            // duplicates.
            foreach (string key in config.ToolKitSettings.Keys)
            {
                if (m_dicChildToolkitSetting.ContainsKey(key))
                    m_dicChildToolkitSetting.Remove(key);

                m_dicChildToolkitSetting.Add(key, new Child<ToolKitSettingBase, LinkContainer.Update>(this, config.ToolKitSettings[key].Object));
            }
        }

        /// <summary>
        /// Copies from this configuration into configReplace; the argument is the target. The
        /// target's dynamic, static and simulation parameter objects get their listed fields
        /// overwritten in place, so all three must be non-null on both sides. The name, result and
        /// ICF settings, criterion settings and arrays, local refinement, AccuracyOfGMS, the
        /// eigenvalue and thermal parameters, extra configs and attributes stay as they are on the
        /// target.
        /// </summary>
        public void Replace(Configuration configReplace)
        {
            #region Dynamic

            configReplace.DynamicAnalysisParameter.ConvergenceErrorTolerance = this.DynamicAnalysisParameter.ConvergenceErrorTolerance;
            configReplace.DynamicAnalysisParameter.NumericalDampingValue = this.DynamicAnalysisParameter.NumericalDampingValue;
            configReplace.DynamicAnalysisParameter.InitialStepSize = this.DynamicAnalysisParameter.InitialStepSize;
            configReplace.DynamicAnalysisParameter.MaximumStepSize = this.DynamicAnalysisParameter.MaximumStepSize;
            configReplace.DynamicAnalysisParameter.MinimumStepSize = this.DynamicAnalysisParameter.MinimumStepSize;
            configReplace.DynamicAnalysisParameter.StepFactorValue = this.DynamicAnalysisParameter.StepFactorValue;
            configReplace.DynamicAnalysisParameter.MaximumConvergence = this.DynamicAnalysisParameter.MaximumConvergence;

            #endregion

            #region Static

            configReplace.StaticAnalysisParameter.ConvergenceErrorTolerance = this.StaticAnalysisParameter.ConvergenceErrorTolerance;
            configReplace.StaticAnalysisParameter.NumericalDampingValue = this.StaticAnalysisParameter.NumericalDampingValue;
            configReplace.StaticAnalysisParameter.InitialStepSize = this.StaticAnalysisParameter.InitialStepSize;
            configReplace.StaticAnalysisParameter.MaximumStepSize = this.StaticAnalysisParameter.MaximumStepSize;
            configReplace.StaticAnalysisParameter.MinimumStepSize = this.StaticAnalysisParameter.MinimumStepSize;
            configReplace.StaticAnalysisParameter.StepFactorValue = this.StaticAnalysisParameter.StepFactorValue;
            configReplace.StaticAnalysisParameter.MaximumConvergence = this.StaticAnalysisParameter.MaximumConvergence;
            configReplace.StaticAnalysisParameter.MaximumInterGlobalLoop = this.StaticAnalysisParameter.MaximumInterGlobalLoop;
            configReplace.StaticAnalysisParameter.TypeOfJacobianEval = this.StaticAnalysisParameter.TypeOfJacobianEval;
            configReplace.StaticAnalysisParameter.OutputFileFlag = this.StaticAnalysisParameter.OutputFileFlag;
            configReplace.StaticAnalysisParameter.UseLinearAnalysis = this.StaticAnalysisParameter.UseLinearAnalysis;
            configReplace.StaticAnalysisParameter.UseNonLinearAnalysisWithoutRigidMode = this.StaticAnalysisParameter.UseNonLinearAnalysisWithoutRigidMode;

            #endregion

            #region Simulation

            configReplace.SimulationParameter.RelativeErrorValue = this.SimulationParameter.RelativeErrorValue;
            configReplace.SimulationParameter.RoundErrorOfRedundant = this.SimulationParameter.RoundErrorOfRedundant;
            configReplace.SimulationParameter.TimeOfDynamicSimulation = this.SimulationParameter.TimeOfDynamicSimulation;
            configReplace.SimulationParameter.TimeOfStaticSimulation = this.SimulationParameter.TimeOfStaticSimulation;

            #endregion

            // Written through the private properties, so these assignments do not mark the target
            // modified. Only the skip-type setters below can do that.
            configReplace.OutOfCore = this.OutOfCore;
            configReplace.JacobianType = this.JacobianType;
            configReplace.TreatmentOfNonContactEntityType = this.TreatmentOfNonContactEntityType;
            configReplace.MemoryOptimizationType = this.MemoryOptimizationType;
            configReplace.NumOfCore = this.NumOfCore;
            configReplace.IsUseMotionStep = this.IsUseMotionStep;
            configReplace.MotionStepForPositionAnalysis = this.MotionStepForPositionAnalysis;
            configReplace.LinearSolverType = this.LinearSolverType;
            configReplace.JacobianEvalOption = this.JacobianEvalOption;
            configReplace.NodalCoordinateType = this.NodalCoordinateType;
            configReplace.DynamicSimulationStep = this.DynamicSimulationStep;
            configReplace.StaticSimulationStep = this.StaticSimulationStep;
            configReplace.IncludeStatic = this.IncludeStatic;
            configReplace.IncludeEigenvalue = this.IncludeEigenvalue;
            configReplace.IncludeThermal = this.IncludeThermal;
            configReplace.AppendDateTime = this.AppendDateTime;
            configReplace.SimulationType = this.SimulationType;
            configReplace.TypeOfDynamicSkipAnalysis = this.TypeOfDynamicSkipAnalysis;
            configReplace.TypeOfStaticSkipAnalysis = this.TypeOfStaticSkipAnalysis;
            configReplace.TypeOfInitialSkipAnalysis = this.TypeOfInitialSkipAnalysis;
            configReplace.TypeOfEigenvalueSkipAnalysis = this.TypeOfEigenvalueSkipAnalysis;
            configReplace.TypeOfThermalSkipAnalysis = this.TypeOfThermalSkipAnalysis;
            configReplace.m_RecordOfStressStrain = this.m_RecordOfStressStrain;
            configReplace.m_bTreatAsModalForEFModalBodyResult = this.m_bTreatAsModalForEFModalBodyResult;
            configReplace.ShowAdvancedOption = this.ShowAdvancedOption;
            configReplace.SolvingSpeedOption = this.SolvingSpeedOption;
            configReplace.AutoSolverProgressBar = this.AutoSolverProgressBar;
            configReplace.SynchronizeMaximumStepSize = this.SynchronizeMaximumStepSize;
            configReplace.LevelOfFlexibleBodyForSuperSolver = this.LevelOfFlexibleBodyForSuperSolver;
            configReplace.IsUsePLT = this.IsUsePLT;
            configReplace.SimulationStepPLT = this.SimulationStepPLT;
            configReplace.GINFFilePath = this.GINFFilePath;
            configReplace.GeometryPrecisionLevel = this.GeometryPrecisionLevel;
            configReplace.MeshDataForOutputType = this.MeshDataForOutputType;
            configReplace.UserTetraPath = this.UserTetraPath;
            // Merges this configuration's disabled and nodal entities and its toolkit settings
            // into the target, sharing the setting objects.
            configReplace.PostDeserialize(this);
        }

        /// <summary>
        /// True for Thermal, or for Dynamic or Static with IncludeThermal set. Example: Eigenvalue
        /// with IncludeThermal set returns false.
        /// </summary>
        public bool IsThermalAnalysis()
        {
            if (SimulationType == Simulation.Dynamic || SimulationType == Simulation.Static)
            {
                if (IncludeThermal)
                    return true;
            }
            else if (SimulationType == Simulation.Thermal)
                return true;

            return false;
        }

        /// <summary>
        /// Makes an independent copy of every XML-serialized member through a memory-stream round
        /// trip, then sets the name and rebuilds the parts XML ignores. The entity sets are
        /// refilled with the same object references, and the toolkit settings are copied one by one
        /// through their own XML round trip.
        /// </summary>
        public virtual Configuration Clone(string strName)
        {
            XmlSerializer serial = new XmlSerializer(this.GetType());

            MemoryStream stream = new MemoryStream();
            // Rewinding to the start is required; otherwise Deserialize would read from the end of
            // the written data.
            serial.Serialize(stream, this);
            stream.Seek(0, SeekOrigin.Begin);

            serial = new XmlSerializer(this.GetType());
            Configuration config = serial.Deserialize(stream) as Configuration;
            config.Name = strName;
            // A fresh collection owned by the clone replaces whatever deserialization built, so
            // links report to the clone and not to this configuration.
            config.m_DisableCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(config);
            if (this.m_DisableCollection != null)
            {
                foreach (ObjectBase ob in this.m_DisableCollection)
                {
                    config.m_DisableCollection.Add(ob);
                }
            }

            config.m_NodalOutputCollection = new LinkListCollection<ObjectBase, Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>, List<Link<ObjectBase, LinkContainer.None, Update, LinkContainer.None>>>(config);
            if (this.m_NodalOutputCollection != null)
            {
                foreach (ObjectBase ob in this.m_NodalOutputCollection)
                {
                    config.m_NodalOutputCollection.Add(ob);
                }
            }

            // If this dictionary is null, the clone keeps the empty dictionary its constructor
            // made.
            if (m_dicChildToolkitSetting != null)
            {
                config.m_dicChildToolkitSetting = new Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>>();
                List<ToolKitSettingBase> lstToolkit = new List<ToolKitSettingBase>();
                //copy each setting, so that this configuration keeps its own

                foreach (string key in m_dicChildToolkitSetting.Keys)
                {
                    ToolKitSettingBase setting = m_dicChildToolkitSetting[key].Object;
                    if (setting != null)
                    {
                        // Each setting is serialized with a serializer for its own runtime type,
                        // so subclasses round-trip as themselves. A null setting is stored as
                        // null.
                        serial = new XmlSerializer(setting.GetType());
                        stream = new MemoryStream();
                        serial.Serialize(stream, setting);
                        stream.Seek(0, SeekOrigin.Begin);
                        setting = serial.Deserialize(stream) as ToolKitSettingBase;
                    }
                    lstToolkit.Add(setting);
                }

                // The second loop walks the same unchanged dictionary, so its key order matches
                // the order in which lstToolkit was filled, and index nIx pairs each key with its
                // copy.
                int nIx = 0;
                foreach (string key in m_dicChildToolkitSetting.Keys)
                {
                    config.AddToolkitSetting(key, lstToolkit[nIx++]);
                }
            }

            return config;
        }

        public void AddToolkitSetting(string strName, ToolKitSettingBase setting)
        {
            if (m_dicChildToolkitSetting.Comparer == null)
                m_dicChildToolkitSetting = new Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>>();

            // An existing key is left unchanged, and the new setting is ignored.
            if (!m_dicChildToolkitSetting.ContainsKey(strName))
                m_dicChildToolkitSetting.Add(strName, new Child<ToolKitSettingBase, LinkContainer.Update>(this, setting));
        }

        /// <summary>
        /// A missing key is ignored; Dictionary.Remove then returns false.
        /// </summary>
        public void RemoveToolkitSetting(string strName)
        {
            m_dicChildToolkitSetting.Remove(strName);
        }

        /// <summary>
        /// Recreates the dictionary when it is null, so the accessors that call this first can
        /// index it afterwards.
        /// </summary>
        public bool ContainsToolkitSetting(string strKey)
        {
            if (m_dicChildToolkitSetting == null)
                m_dicChildToolkitSetting = new Dictionary<string, Child<ToolKitSettingBase, LinkContainer.Update>>();

            return m_dicChildToolkitSetting.ContainsKey(strKey);
        }

        /// <summary>
        /// Returns null both for an unknown key and for a key whose setting object is null.
        /// </summary>
        public ToolKitSettingBase GetToolkitSetting(string strKey)
        {
            if (ContainsToolkitSetting(strKey))
                return m_dicChildToolkitSetting[strKey].Object;
            else
                return null;
        }

        /// <summary>
        /// This and the next three methods pass the entity to the named setting only when the key
        /// exists and its setting is not null. Otherwise they do nothing, or return false.
        /// </summary>
        public void AddToolkitSettingValue(string strKey, ObjectBase ob)
        {
            if (ContainsToolkitSetting(strKey) &&
                m_dicChildToolkitSetting[strKey].Object != null)
                m_dicChildToolkitSetting[strKey].Object.Add(ob);
        }

        public void RemoveToolkitSettingValue(string strKey, ObjectBase ob)
        {
            if (ContainsToolkitSetting(strKey) &&
                m_dicChildToolkitSetting[strKey].Object != null)
                m_dicChildToolkitSetting[strKey].Object.Remove(ob);
        }

        public bool ContainsToolkitSettingValue(string strKey, ObjectBase ob)
        {
            return ContainsToolkitSetting(strKey) &&
                    m_dicChildToolkitSetting[strKey].Object != null &&
                    m_dicChildToolkitSetting[strKey].Object.Contains(ob);
        }

        public void ReplaceToolkitSettingValue(string strKey, ObjectBase obOld, ObjectBase obNew)
        {
            if (ContainsToolkitSetting(strKey) &&
                m_dicChildToolkitSetting[strKey].Object != null)
                m_dicChildToolkitSetting[strKey].Object.Replace(obOld, obNew);
        }

        /// <summary>
        /// When the document has no configuration array, returns the instances registered during
        /// deserialization, in registration order. Otherwise it returns the document's own array.
        /// Either way, legacy toolkit entries not yet in the child dictionary are wrapped in a new
        /// Child, and the legacy dictionary is set to null.
        /// </summary>
        public static Configuration[] GetNewConfigurationList(DocumentAnalysis doc)
        {
            Configuration[] configArray = doc.Configurations;
            if (configArray == null)
            {
                // The array is sized from the static list, and every registered entry fills one
                // slot.
                int nCount = Configuration.g_lstNewConfiguration.Count;
                configArray = new Configuration[nCount];
                int i = 0;
                foreach (Configuration config in Configuration.g_lstNewConfiguration)
                {
                    if (config.m_dicToolkitSetting != null)
                    {

                        foreach (string key in config.m_dicToolkitSetting.Keys)
                        {
                            if (!config.m_dicChildToolkitSetting.ContainsKey(key))
                                config.m_dicChildToolkitSetting.Add(key, new Child<ToolKitSettingBase, Update>(config, config.m_dicToolkitSetting[key]));
                        }

                        config.m_dicToolkitSetting = null;
                    }

                    configArray[i++] = config;
                }
            }
            else
            {
                // The document's array is returned as is, not copied.
                foreach (Configuration config in configArray)
                {
                    if (config.m_dicToolkitSetting != null)
                    {
                        foreach (string key in config.m_dicToolkitSetting.Keys)
                        {
                            if (!config.m_dicChildToolkitSetting.ContainsKey(key))
                                config.m_dicChildToolkitSetting.Add(key, new Child<ToolKitSettingBase, Update>(config, config.m_dicToolkitSetting[key]));
                        }

                        config.m_dicToolkitSetting = null;
                    }
                }
            }

            return configArray;
        }

        /// <summary>
        /// Drops each registered instance's legacy dictionary before emptying the shared list.
        /// Instances are not removed from any document.
        /// </summary>
        internal static void ClearNewConfigurationList()
        {
            foreach (Configuration config in Configuration.g_lstNewConfiguration)
            {
                config.m_dicToolkitSetting = null;
            }

            Configuration.g_lstNewConfiguration.Clear();
        }

        /// <summary>
        /// Returns false when the object was not in the set.
        /// </summary>
        private bool RemoveDisableEntity(ObjectBase ob)
        {
            return m_DisableCollection.Remove(ob);
        }

        /// <summary>
        /// Appends without SetModified and without checking for an existing entry.
        /// </summary>
        public void AddNodalOutputEntity(ObjectBase ob)
        {
            m_NodalOutputCollection.Add(ob);

        }

        public void ClearNodalOutputEntity()
        {
            m_NodalOutputCollection.Clear();

        }

        private bool RemoveNodalOutputEntity(ObjectBase ob)
        {
            return m_NodalOutputCollection.Remove(ob);
        }

        public AttributeCollection Attributes
        {
            get { return m_attrs.Object; }
            set { m_attrs.Object = value; }
        }

        #region IEnableManager member
        /// <summary>
        /// Every object counts as enabled unless it is in the disable set.
        /// </summary>
        public bool IsEnabled(ObjectBase ob)
        {
            if (m_DisableCollection.Contains(ob))
                return false;

            return true;
        }
        /// <summary>
        /// Cases: disabled object with bEnabled true is removed. Disabled object with false returns
        /// early. Enabled object with false is added. Enabled object with true leaves the set
        /// unchanged.
        /// </summary>
        public void SetEnable(ObjectBase ob, bool bEnabled)
        {
            if (m_DisableCollection.Contains(ob))
            {
                if (bEnabled)
                    m_DisableCollection.Remove(ob);
                else
                    return;
            }

            // The Contains check here guards the add against duplicates.
            if (!bEnabled)
            {
                if (!m_DisableCollection.Contains(ob))
                    m_DisableCollection.Add(ob);
            }

        }
        #endregion


        /// <summary>
        /// OnDeserialization rewrites MeshFreeLinearStatic to Static, and the version migration
        /// throws for any type it does not list.
        /// </summary>
        public enum Simulation
        {
            Dynamic, Static, Pre, LinearStatic, MeshFreeLinearStatic, Eigenvalue, Thermal
        }
        public enum Jacobian
        {
            ANA = 1, FDM = 2
        }
        public enum TreatmentOfNonContactEntity
        {
            IgnoreInChainedSystem, IgnoreInAllSystem, None
        }
        public enum MemoryOptimization
        {
            SV, CAL
        }
        /// <summary>
        /// The values are explicit and not contiguous, so conversions to or from int must use these
        /// numbers, not member positions.
        /// </summary>
        public enum LinearSolver
        {
            SLDLT = 0, SLU = 1, LU = 2, AUTO = 3, SUPER = 5, GMS = 6, SPARSE = 7, GENERALITERATIVE = 10
        }
        public enum NodalCoordinate
        {
            INC, MOV
        }
        /// <summary>
        /// None is value 0, so every skip field starts as None before InitializeConfig or
        /// deserialization sets it.
        /// </summary>
        public enum SkipAnalysis
        {
            None, PosVelAcc, VelAcc, Acc
        }
        /// <summary>
        /// Skip is value 0, the field's value until InitializeConfig sets Write.
        /// </summary>
        public enum RecordOfStressStrain
        {
            Skip, Write,
        }
        public enum LinearProblem
        {
            EveryTime,
            OnlyOne
        }

        public enum MeshDataForOutput
        {
            SOLID, SHELL, UserTETRA
        }
        public enum Criterion
        {
            Stress, Strain
        }
        public enum CriterionSub
        {
            Region, Value
        }
    }
}
