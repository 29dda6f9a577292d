/*
 * Defines link containers, optionally built with an owning Property, that carry a Use flag, plus a
 * concrete one holding a numeric Variable through a Child link. IsUse is the serialized face of
 * the protected Use property, and only its setter calls SetModified. Each constructor of the
 * concrete class creates its Variable, starting at 0 unless a value is passed.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public abstract class CompositeField : LinkContainer
    {
        protected CompositeField() { }
        protected CompositeField(Property owner) : base(owner) { }
    }

    [Serializable]
    public abstract class CompositeFieldUsable : CompositeField
    {
        protected CompositeFieldUsable() { }
        protected CompositeFieldUsable(Property owner) : base(owner) { }

        protected abstract bool Use { get; set; }

        [XmlElement("Use")]
        public abstract bool IsUse { get; set; }
    }

    [Serializable]
    public class CompositeFieldUsableValue : CompositeFieldUsable
    {
        Child<Variable, Update> m_varValue;

        public CompositeFieldUsableValue()
        {
            // XmlSerializer needs a parameterless constructor to create the object; here there is
            // no owner and the value starts at 0.
            m_varValue = new Child<Variable, Update>(this, new Variable(0));
        }
        public CompositeFieldUsableValue(Property owner)
            : base(owner)
        {
            m_varValue = new Child<Variable, Update>(this, new Variable(0));
        }
        public CompositeFieldUsableValue(Property owner, double dValue)
            : base(owner)
        {
            m_varValue = new Child<Variable, Update>(this, new Variable(dValue));
        }

        #region Use Property
        /// <summary>
        /// Auto-property behind IsUse; setting it directly skips SetModified.
        /// </summary>
        protected override bool Use { get; set; }

        [XmlElement("Use")]
        public override bool IsUse
        {
            get
            {
                return Use;
            }
            set
            {
                SetModified();
                Use = value;
            }
        }
        #endregion
        #region Value Property

        public Variable Value
        {
            get
            {
                return m_varValue;
            }
            set
            {
                // The setter swaps the object inside the existing Child link and keeps the link
                // created in the constructor.
                m_varValue.Object = value;
            }
        }

        #endregion
    }
}
