/*
 * Curve-set attribute of the Color kind that keeps a list of integer colors, serialized as a
 * ColorList element with one Color child per entry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeCurvesetTypeColor : AttributeCurvesetTypeBase
    {
        private List<int> m_lstColor;

        public AttributeCurvesetTypeColor() : base()
        {
            this.Type = CurvesetType.Color;
            m_lstColor = new List<int>();
        }

        [XmlArray("ColorList")]
        [XmlArrayItem(typeof(int), ElementName = "Color")]
        public List<int> ColorList
        {
            get { return m_lstColor; }
            set 
            {
                // Calls SetModified on every assignment, even when the same list is assigned
                // again.
                SetModified();
                this.m_lstColor = value; 
            }
        }
    }
}
