/*
 * Holds a half-thickness Variable in a Child owned by this attribute, plus a surface-smoothing
 * mode. By default the thickness is a Variable of "0.0" and smoothing is AUTOMATIC.
 */
using System;
using System.Xml.Serialization;

using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeSurfaceOption : AttributeBase
    {
        private Child<Variable, LinkContainer.Update> m_childHalfThickness;
        private SurfaceSmoothing m_SurfaceSmoothingType;

        public AttributeSurfaceOption() : base()
        {
            m_childHalfThickness = new Child<Variable, LinkContainer.Update>(this, new Variable("0.0"));
            m_SurfaceSmoothingType = SurfaceSmoothing.AUTOMATIC;
        }

        public AttributeSurfaceOption(Variable halfthickness, SurfaceSmoothing surfacesmoothingtype)
            : base()
        {
            m_childHalfThickness = new Child<Variable, LinkContainer.Update>(this, halfthickness);
            m_SurfaceSmoothingType = surfacesmoothingtype;
        }

        public Variable HalfThickness
        {
            get { return m_childHalfThickness.Object; }
            // Assigns through the Child. Unlike the smoothing setter, this setter does not call
            // SetModified itself.
            set { m_childHalfThickness.Object = value; }
        }
        public SurfaceSmoothing SurfaceSmoothingType
        {
            get { return m_SurfaceSmoothingType; }
            set
            {
                // Only a different mode records a modification.
                if (this.m_SurfaceSmoothingType != value)
                {
                    SetModified();
                    this.m_SurfaceSmoothingType = value;
                }
            }
        }
    }
}
