using System;

namespace IXRANEX.Managed.Simulation
{
    /// <summary>
    /// A class that represents a single Scenario of a Simulation.
    /// </summary>
    [Serializable]
    public class Scenario : SubEntity
    {
        /// <summary>
        /// This reference container contains a function that has certain dependency on the time variable of the simulation (i.e. t).
        /// </summary>
        private Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None> m_lnkFunction;

        /// <summary>
        /// A container that stores an object that has been selected as the target of scenario.
        /// </summary>
        private Link<IEnableForSimulationScenario, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None> m_lnkEnableTarget;

        /// <summary>
        /// A container that stores an object that has been selected as the target of scenario.
        /// </summary>
        private Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None> m_lnkScenarioTarget;

        #region consructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Scenario()
            : base()
        {
            //---
            // create link containers;
            this.m_lnkFunction = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            // m_lnkEnableTarget is left null; only binary deserialization of an older file fills
            // it, and OnDeserialization then moves it here.
            this.m_lnkScenarioTarget = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            this.ICFFilePath = string.Empty;
            // Keep these defaults the same as in the named constructor.
            this.TargetMotion = Motion.None;
        }

        /// <summary>
        /// A user constructor. initialize the scenario with the name.
        /// </summary>
        /// <param name="strName">name of the scenario</param>
        public Scenario(string strName)
            : base(strName)
        {
            //---
            // create link containers;
            this.m_lnkFunction = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
            this.m_lnkScenarioTarget = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);

            //---
            // default ICF file path;
            this.ICFFilePath = string.Empty;
            
            this.TargetMotion = Motion.None;
        }
        #endregion

        #region overloaded methods and properties
        /// <summary>
        /// before simulation runs convert the time unit with a multiplier.
        /// </summary>
        /// <param name="factor">a conversion factor.</param>
        public override void Initialize(Unit.ConvertFactor factor)
        {
            // Only forwards to the base; Val and ActionVal are not converted here.
            base.Initialize(factor);
        }

        /// <summary>
        /// when a deserialization is done, moves an old enable target link into the scenario target link.
        /// </summary>
        protected override void OnDeserialization(Object sender)
        {
            // Failures are only traced, so a broken migration leaves the scenario partly restored
            // instead of stopping the load.
            try
            {
                base.OnDeserialization(sender);
                // for the compatibility of file version 4.0 or earlier version
                if (this.m_lnkEnableTarget != null)
                {
                    // An older stream may lack this field and leave it null, so a fresh link owned
                    // by this scenario replaces whatever was read.
                    this.m_lnkScenarioTarget = new Link<ObjectBase, ObjectBase.Update, ObjectBase.Destroy, ObjectBase.None>(this);
                    // A target that is not an ObjectBase gives null, so the scenario then has no
                    // target.
                    this.m_lnkScenarioTarget.Object = this.m_lnkEnableTarget.Object as ObjectBase;
                    // Cleared so the move runs once and the obsolete getter returns null
                    // afterwards.
                    this.m_lnkEnableTarget = null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Overriden from ILinkContainer.
        /// When the link is updated, it raises the OnUpdate event.
        /// </summary>
        public override void LinkRequestUpdate(Object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);
            // Raised after the base handling for every link notice, whatever its reason, so
            // holders always see ModelLinkRelated.
            raise_OnUpdate(this, new LinkEventArgs(NotifyReason.ModelLinkRelated));
        }
        #endregion

        #region public enumerator lists.
        /// <summary>
        /// Possible Scenario Sensors that are used in a simulator.
        /// </summary>
        public enum Sensor
        {
            /// <summary>
            /// the sensor monitor the current time of a simulation.
            /// </summary>
            Time,
            /// <summary>
            /// the sensor monitor the value of an associated function.
            /// </summary>
            Function,
        }

        /// <summary>
        /// Possible Sign of a sensor.
        /// </summary>
        public enum Sign
        {
            Equal,
            Less,
            LessAndEqual,
            Greater,
            GreaterAndEqual,
        }

        public enum Action
        {
            STOP,
            MAXSTEP,
            OUTSTEP,
            RESSTEP,
            ACTIVATE, 
            DEACTIVATE,
            ICFEXPORT,
            ICFIMPORT,
        }

        /// <summary>
        /// Possible tartget units of a scenrio.
        /// </summary>
        public enum Motion
        {
            None,
            RMotion,
            TMotion,
        }
        #endregion

        #region Sensor
        /// <summary>
        /// type of sensor.
        /// </summary>
        private Sensor SensorType
        {
            get;
            set;
        }

        /// <summary>
        /// type of sensor.
        /// </summary>
        [System.Xml.Serialization.XmlElement("SensorType")]
        public Sensor TypeOfSensor
        {
            get { return this.SensorType; }
            // Marks the scenario modified on every set, even with an unchanged value; XML reading
            // goes through this setter too. The other wrappers below do the same.
            set { this.SetModified(); this.SensorType = value; }
        }

        /// <summary>
        /// sign of the sensor.
        /// </summary>
        private Sign SignType
        {
            get;
            set;
        }

        /// <summary>
        /// sign of the sensor.
        /// </summary>
        [System.Xml.Serialization.XmlElement("SignType")]
        public Sign TypeOfSign
        {
            get { return this.SignType; }
            set { this.SetModified(); this.SignType = value; }
        }

        /// <summary>
        /// type of simulation action.
        /// </summary>
        private Action ActionType
        {
            get;
            set;
        }

        /// <summary>
        /// type of simulation action.
        /// </summary>
        [System.Xml.Serialization.XmlElement("ActionType")]
        public Action TypeOfAction
        {
            get { return this.ActionType; }
            set { this.SetModified(); this.ActionType = value; }
        }

        /// <summary>
        /// optional value .
        /// </summary>
        private double ActionValue
        {
            get;
            set;
        }

        /// <summary>
        /// optional value .
        /// </summary>
        [System.Xml.Serialization.XmlElement("ActionValue")]
        public double ActionVal
        {
            get { return this.ActionValue; }
            set { this.SetModified(); this.ActionValue = value; }
        }

        /// <summary>
        /// function that Sensor monitors if the Sensor monitor is type of _function.
        /// </summary>
        [System.Xml.Serialization.XmlElement(typeof(Linker<ObjectBase>))]
        public ObjectBase Function
        {
            get { return this.m_lnkFunction.Object; }
            // Unlike the value wrappers, this setter does not call SetModified itself.
            set { this.m_lnkFunction.Object = value; }
        }

        /// <summary>
        /// value that Sensor should compare if the Sensor monitor is type of _function.
        /// </summary>
        private double Value
        {
            get;
            set;
        }

        /// <summary>
        /// value that Sensor should compare if the Sensor monitor is type of _function.
        /// </summary>
        [System.Xml.Serialization.XmlElement("Value")]
        public double Val
        {
            get { return this.Value; }
            set { this.SetModified(); this.Value = value; }
        }

        private string ICFFilePath
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlElement("ICFFilePath")]
        public string ICFPath
        {
            get { return this.ICFFilePath; }
            set { this.SetModified(); this.ICFFilePath = value; }
        }

        /// <summary>
        /// a target group that will be controlled after this scenario is occurred.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ObjectBase EnableTarget
        {
            // XmlIgnore because the same link is written as element "EnableTarget" through
            // _ScenarioTarget; writing both would duplicate it.
            get { return this.m_lnkScenarioTarget.Object; }
            set { this.m_lnkScenarioTarget.Object = value; }
        }

        /// <summary>
        /// for backward compatability (v4.0 or earlier); a target set here becomes the scenario target.
        /// </summary>
        [System.Obsolete()]
        public Linker<IEnableForSimulationScenario> _EnableTarget
        {
            get { return this.m_lnkEnableTarget; }
            // value must not be null. Only its object is taken, into the scenario target link
            // rather than m_lnkEnableTarget.
            set { this.m_lnkScenarioTarget.Object = value.Object as ObjectBase; }
        }

        /// <summary>
        /// a target group that will be controlled after this scenario is occurred.
        /// </summary>
        [System.Xml.Serialization.XmlElement("EnableTarget", typeof(Linker<ObjectBase>))]
        public Linker<ObjectBase> _ScenarioTarget
        {
            get { return this.m_lnkScenarioTarget; }
            // Copies only the object into this scenario's own link, so that link keeps this
            // scenario as owner; a null value throws.
            set { this.m_lnkScenarioTarget.Object = value.Object; }
        }

        /// <summary>
        /// returns a type of object of EnableTarget in a string format.
        /// </summary>
        /// <returns></returns>
        public string GetTargetType()
        {
            string strType = string.Empty;
            ObjectBase obj = this.EnableTarget;
            // A Reference is judged by its prototype, one level only.
            if (this.EnableTarget is Reference)
                obj = ((Reference)this.EnableTarget).Prototype;
            if (obj is IEnableForSimulationScenario)
                strType = ((IEnableForSimulationScenario)obj).TargetType;
            // Empty when there is no target or it does not implement IEnableForSimulationScenario.
            return strType;
        }
        #endregion

        #region Unit
        /// <summary>
        /// type of unit.
        /// </summary>
        private Motion TargetMotion
        {
            get;
            set;
        }

        /// <summary>
        /// type of unit.
        /// </summary>
        [System.Xml.Serialization.XmlElement("TargetMotion")]
        public Motion TargetOfMotion
        {
            get { return this.TargetMotion; }
            set { this.SetModified(); this.TargetMotion = value; }
        }
        #endregion
    }
}
