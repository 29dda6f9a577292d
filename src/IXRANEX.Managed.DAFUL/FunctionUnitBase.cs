/*
 * Abstract serializable base whose default conversion is the identity: scale 1.0, shift 0.0 and an
 * empty factor, which subclasses may override.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable()]
    public abstract class FunctionUnitBase
    {
        public virtual double Scale{ get { return 1.0; } }
        public virtual double Shift { get { return 0.0; } }
        public virtual string Factor { get { return string.Empty; } }

        protected FunctionUnitBase()
        {
        }
    }
}
