/*
 * Holds a single Variable inside a Child owned by this attribute. The parameterless constructor
 * creates the Child with no initial Variable, and the other constructor seeds it with the given
 * one.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeMaxPenetration : AttributeBase
    {
        private Child<Variable, LinkContainer.Update> m_childValue;

        public AttributeMaxPenetration()
        {
            m_childValue = new Child<Variable, LinkContainer.Update>(this);
        }

        public AttributeMaxPenetration(Variable value)
        {
            m_childValue = new Child<Variable, LinkContainer.Update>(this, value);
        }

        public Variable Value
        {
            get { return m_childValue.Object; }
            set { m_childValue.Object = value; }
        }
    }
}
