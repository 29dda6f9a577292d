/*
 * Defines named bulk operations that Group runs over a snapshot of its members: Action switches a
 * setting on or off for each member, and State reports whether the setting is on for the set.
 * Three actions are given: enabling, visibility through document layers, and symmetry through
 * SymmetricManager objects found by name. Each State returns true for an empty array, and
 * otherwise true as soon as one member has the setting on.
 */
using System;




using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL

{
    [Serializable()]
    public abstract class GroupActionBase

    {
        /// <summary>
        /// Applies bOnOff to each member that supports the setting and skips the others.
        /// </summary>
        public abstract void Action(ObjectBase[] obs, bool bOnOff);
        public abstract string Name { get; }
        public abstract bool State(ObjectBase[] obs);
    }   

    [Serializable()]
    class EnableGroupAction : GroupActionBase

    {
        /// <summary>
        /// Never changes Ground members and skips members without IEnable.
        /// </summary>
        public override void Action(ObjectBase[] obs, bool bOnOff)
        {
            foreach (ObjectBase ob in obs)
            {
                if (!(ob is Ground))
                {
                    IEnable e = ob as IEnable;
                    if (e != null)
                    {
                        e.Enabled = bOnOff;
                    }
                }
            }
        }   

        public override string Name
        {
            get
            {
                return "Enable";
            }
        }   

        /// <summary>
        /// True when any non-Ground IEnable member is enabled, so one enabled member is enough;
        /// Group.Enabled, by contrast, needs all of them.
        /// </summary>
        public override bool State(ObjectBase[] obs)
        {
            if (obs.Length == 0)
            {
                return true;
            }
            bool f = false;
            foreach (ObjectBase ob in obs)
            {
                IEnable e = ob as IEnable;
                if (e != null && !(ob is Ground) && e.Enabled)
                {
                    f = true;
                    break;
                }
            }
            return f;
        }
    }   

    [Serializable()]
    class VisibleGroupAction : GroupActionBase

    {
        /// <summary>
        /// On moves a member to the active layer of its own Document3D, and off moves it to that
        /// document's hidden layer.
        /// </summary>
        public override void Action(ObjectBase[] obs, bool bOnOff)
        {
            foreach (ObjectBase ob in obs)
            {
                Document3D doc = ob.Document as Document3D;
                IVisible iv = ob as IVisible;
                if (iv != null)
                {
                    if (bOnOff)
                    {
                        iv.Layer = doc.LayerManager.ActiveLayer;
                    }
                    else
                    {
                        iv.Layer = doc.LayerManager.HiddenLayer;
                    }
                }
            }
        }   

        public override string Name
        {
            get
            {
                return "Visible";
            }
        }   

        /// <summary>
        /// True when any IVisible member is on its document's active layer; members on other layers
        /// do not count.
        /// </summary>
        public override bool State(ObjectBase[] obs)
        {
            if (obs.Length == 0)
            {
                return true;
            }
            bool f = false;
            foreach (ObjectBase ob in obs)
            {
                Document3D doc = ob.Document as Document3D;
                IVisible iv = ob as IVisible;
                if (iv != null)
                {
                    if (iv.Layer == doc.LayerManager.ActiveLayer)
                    {
                        f = true;
                        break;
                    }
                }
            }
            return f;
        }
    }   

    [Serializable()]
    class SymmetricGroupAction : GroupActionBase

    {
        /// <summary>
        /// Finds the SymmetricManager named by the member's non-symmetric name, searching from the
        /// member's document; on sets NonSymmetric to false and off sets it to true. Members
        /// without a matching manager are left alone.
        /// </summary>
        public override void Action(ObjectBase[] obs, bool bOnOff)
        {
            foreach (ObjectBase ob in obs)
            {
                INamed n = ob;
                if (n != null)
                {
                    string name = INamedImpl.GetNonSymmetricName(n.Name);
                    Document3D doc = ob.Document as Document3D;
                    SymmetricManager sym = doc.Find(name) as SymmetricManager;
                    if (sym != null)
                    {
                        sym.NonSymmetric = !bOnOff;
                    }
                }
            }
        }   

        public override string Name
        {
            get
            {
                return "Symmetric";
            }
        }   

        /// <summary>
        /// True when any member has a manager found this way whose NonSymmetric is false.
        /// </summary>
        public override bool State(ObjectBase[] obs)
        {
            if (obs.Length == 0)
            {
                return true;
            }
            bool f = false;
            foreach (IXRANEX.Managed.ObjectBase ob in obs)
            {
                IXRANEX.Managed.INamed n = ob;
                if (n != null)
                {
                    string name = IXRANEX.Managed.INamedImpl.GetNonSymmetricName(n.Name);
                    IXRANEX.Managed.Document3D doc = ob.Document as IXRANEX.Managed.Document3D;
                    IXRANEX.Managed.SymmetricManager sym = doc.Find(name) as IXRANEX.Managed.SymmetricManager;
                    if (sym != null && !sym.NonSymmetric)
                    {
                        f = true;
                        break;
                    }
                }
            }
            return f;
        }
    }
}
