/*
 * Holds a mass, six inertia components and a mass-center vector. Each setter compares the new
 * value with the stored one and, only when they differ, calls SetModified before assigning. The
 * constructors assign the fields directly, so creating an instance records no modification.
 */
using System;
using System.Xml.Serialization;

using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class AttributeMassProperty : AttributeBase
    {
        private double m_dMass;
        private double m_dIxx;
        private double m_dIyy;
        private double m_dIzz;
        private double m_dIxy;
        private double m_dIxz;
        private double m_dIyz;
        private Vector m_vecMassCenter;

        /// <summary>
        /// All numbers start at zero, and the mass center is a new default Vector.
        /// </summary>
        public AttributeMassProperty()
        {
            m_dMass = 0.0;
            m_dIxx = 0.0;
            m_dIyy = 0.0;
            m_dIzz = 0.0;
            m_dIxy = 0.0;
            m_dIxz = 0.0;
            m_dIyz = 0.0;
            m_vecMassCenter = new Vector();
        }

        /// <summary>
        /// Values are stored as given with no range checks, so a negative mass or inertia is
        /// accepted.
        /// </summary>
        public AttributeMassProperty(double dMass, double dIxx, double dIyy, double dIzz,
                                    double dIxy, double dIxz, double dIyz, Vector vecMassCenter)
        {
            m_dMass = dMass;
            m_dIxx = dIxx;
            m_dIyy = dIyy;
            m_dIzz = dIzz;
            m_dIxy = dIxy;
            m_dIxz = dIxz;
            m_dIyz = dIyz;
            m_vecMassCenter = vecMassCenter;
        }

        #region -Properties-
        public double Mass
        {
            get { return m_dMass; }
            set
            {
                // The comparison is exact: assigning 1.0 over 1.0 records nothing, while 1.0 to
                // 1.0000001 marks the attribute modified. A NaN never equals itself, so assigning
                // NaN marks it modified every time; the same applies to every inertia setter.
                if (this.m_dMass != value)
                {
                    SetModified();
                    this.m_dMass = value;
                }
            }
        }
        
        public double Ixx
        {
            get { return m_dIxx; }
            set
            {
                if (this.m_dIxx != value)
                {
                    SetModified();
                    this.m_dIxx = value;
                }
            }
        }

        public double Iyy
        {
            get { return m_dIyy; }
            set
            {
                if (this.m_dIyy != value)
                {
                    SetModified();
                    this.m_dIyy = value;
                }
            }
        }

        public double Izz
        {
            get { return m_dIzz; }
            set
            {
                if (this.m_dIzz != value)
                {
                    SetModified();
                    this.m_dIzz = value;
                }
            }
        }

        public double Ixy
        {
            get { return m_dIxy; }
            set
            {
                if (this.m_dIxy != value)
                {
                    SetModified();
                    this.m_dIxy = value;
                }
            }
        }

        public double Ixz
        {
            get { return m_dIxz; }
            set
            {
                if (this.m_dIxz != value)
                {
                    SetModified();
                    this.m_dIxz = value;
                }
            }
        }

        public double Iyz
        {
            get { return m_dIyz; }
            set
            {
                if (this.m_dIyz != value)
                {
                    SetModified();
                    this.m_dIyz = value;
                }
            }
        }

        public Vector MassCenter
        {
            get { return m_vecMassCenter; }
            set
            {
                // Whether this counts as a change depends on Vector's != operator; when the two
                // compare equal, nothing is recorded.
                if (this.m_vecMassCenter != value)
                {
                    SetModified();
                    this.m_vecMassCenter = value;
                }
            }
        }
        #endregion
    };
}
