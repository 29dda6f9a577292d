/*
 * Stores which kind of curve set an attribute describes. It records a modification only when that
 * kind actually changes. The kind starts as Index, and subclasses replace it in their
 * constructors.
 */
using System;
using System.Xml.Serialization;

using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public abstract class AttributeCurvesetTypeBase : AttributeBase
    {
        public enum CurvesetType
        {
            Index,
            Color,
            Import,
        }

        private CurvesetType m_Type;

        public AttributeCurvesetTypeBase() : base()
        {
            this.Type = CurvesetType.Index;
        }

        public CurvesetType Type
        {
            get { return m_Type; }
            set
            {
                // Assigning the current value does nothing, so no modification is recorded.
                if (this.m_Type != value)
                {
                    SetModified();
                    this.m_Type = value;
                }
            }
        }
    }
}
