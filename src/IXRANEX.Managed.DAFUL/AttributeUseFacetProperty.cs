/*
 * Holds one on/off flag for using facet properties, false by default. A modification is recorded
 * only when the flag actually flips.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeUseFacetProperty : AttributeBase
    {
        private bool m_bUse;

        public AttributeUseFacetProperty() : base()
        {
            m_bUse = false;
        }
        
        /// <summary>
        /// Sets the flag directly, without recording a modification.
        /// </summary>
        public AttributeUseFacetProperty(bool bUse)
        {
            m_bUse = bUse;
        }

        public bool Use
        {
            get { return m_bUse; }
            set 
            {
                if(this.m_bUse != value)
                {
                    SetModified();
                    this.m_bUse = value;
                }
            }
        }
    }
}
