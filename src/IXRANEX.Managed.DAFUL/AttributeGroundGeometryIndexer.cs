/*
 * Holds a single integer geometry index, which starts at -1. A modification is recorded only when
 * a different index is assigned.
 */
using System;
using System.Xml.Serialization;

using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeGroundGeometryIndexer : AttributeBase
    {
        private int m_nGeometryIndex;

        public AttributeGroundGeometryIndexer() : base()
        {
            m_nGeometryIndex = -1;
        }

        public int GeometryIndex
        {
            get { return m_nGeometryIndex; }
            set
            {
                // Reassigning the current index records no modification.
                if (this.m_nGeometryIndex != value)
                {
                    SetModified();
                    this.m_nGeometryIndex = value;
                }

            }
        }
    }
}
