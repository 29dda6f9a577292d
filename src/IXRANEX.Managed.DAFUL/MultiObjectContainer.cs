/*
 * Keeps an ordered list of object links and exposes them as MultiObjectTarget pairs through a
 * read-only ICollection view whose Count and enumeration come from the subclass. The chained
 * subclass pairs each object with the next one, wrapping from the last back to the first, and
 * counts one pair fewer when the chain is open. Each link is created with the container as owner;
 * a Destroy notification from a linked object destroys the container's owner. Assigning Objects
 * nulls every old link before building the new ones.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using System.Xml;
using System.Xml.Serialization;

using IXRANEX.Managed;
using IXRANEX.Managed.Collections;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public abstract class MultiObjectContainer : LinkContainer
    {
        /// <summary>
        /// Read-only facade: Add, Clear and Remove throw NotSupportedException, while Contains and
        /// CopyTo are built on the container's enumeration.
        /// </summary>
        private class MultiObjectContainerCollection : ICollection<MultiObjectTarget>
        {
            public MultiObjectContainerCollection(MultiObjectContainer container)
            {
                Container = container;
            }

            private MultiObjectContainer Container
            {
                get;
                set;
            }

            #region Unsupported

            public void Add(MultiObjectTarget item)
            {
                throw new NotSupportedException();
            }

            public void Clear()
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Walks the whole enumeration, so each call costs up to Count comparisons.
            /// </summary>
            public virtual bool Contains(MultiObjectTarget item)
            {
                foreach (MultiObjectTarget target in this)
                    if (item == target)
                        return true;
                return false;
            }

            /// <summary>
            /// A null array, negative index, multidimensional array, index at or past the end, or
            /// too little room each throw. Example: Count 3, array length 5 and arrayIndex 3 leave
            /// room for 2, so it throws; an index equal to the length throws even when Count is 0.
            /// </summary>
            public virtual void CopyTo(MultiObjectTarget[] array, int arrayIndex)
            {
                if (array == null)
                    throw new ArgumentNullException();
                if (arrayIndex < 0)
                    throw new ArgumentOutOfRangeException();
                if (array.Rank > 1)
                    throw new ArgumentException();
                if (array.Length <= arrayIndex)
                    throw new ArgumentException();
                int count = Count;
                if (array.Length - arrayIndex < count)
                    throw new ArgumentException();
                foreach (MultiObjectTarget target in this)
                    array[arrayIndex++] = target;
            }

            public int Count
            {
                get { return Container.Count; }
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public bool Remove(MultiObjectTarget item)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region IEnumerable

            public System.Collections.Generic.IEnumerator<MultiObjectTarget> GetEnumerator()
            {
                return Container.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion
        }

        protected abstract IEnumerator<MultiObjectTarget> GetEnumerator();
        protected abstract int Count { get; }

        protected MultiObjectContainer()
        {
            ObjectList = new List<Link<ObjectBase, None, Update, None>>();
        }

        /// <summary>
        /// Every element must be an ObjectBase, or ArgumentException is thrown; links are added in
        /// the collection's order.
        /// </summary>
        public MultiObjectContainer(ICollection collection)
            : this()
        {
            foreach (object o in collection)
            {
                ObjectBase body = o as ObjectBase;
                if (body == null)
                    throw new ArgumentException();
                ObjectList.Add(new Link<ObjectBase, None, Update, None>(this, body));
            }
        }

        #region SwapActionBase Property

        /// <summary>
        /// Backing value for SwapActionBase; the chained enumerator passes it into every target it
        /// builds.
        /// </summary>
        private bool SwapBaseAction { get; set; }

        [XmlElement("SwapBaseAction")]
        public bool SwapActionBase
        {
            get { return SwapBaseAction; }
            set { SetModified(); SwapBaseAction = value; }
        }

        #endregion

        /// <summary>
        /// Each get returns a new view that reads the container live, so later changes to the
        /// objects show through.
        /// </summary>
        public ICollection<MultiObjectTarget> Collection
        {
            get { return new MultiObjectContainerCollection(this); }
        }

        #region Objects Property

        [XmlArrayItem("Object", typeof(Linker<ObjectBase>))]
        public ObjectBase[] Objects
        {
            get
            {
                ObjectBase[] objects = new ObjectBase[ObjectList.Count];
                int i = 0;
                foreach (Link<ObjectBase, None, Update, None> link in ObjectList)
                    objects[i++] = link.Object;
                return objects;
            }
            // Old links have their Object set to null before Clear, so discarded links no longer
            // refer to their objects.
            set
            {
                foreach (Link<ObjectBase, None, Update, None> link in ObjectList)
                    link.Object = null;
                ObjectList.Clear();
                foreach (ObjectBase body in value)
                    ObjectList.Add(new Link<ObjectBase, None, Update, None>(this, body));
            }
        }

        /// <summary>
        /// The chained class indexes this list directly to form its pairs.
        /// </summary>
        protected internal List<Link<ObjectBase, None, Update, None>> ObjectList { get; set; }

        #endregion

        /// <summary>
        /// When any linked object reports Destroy, the owner is destroyed once and the scan stops;
        /// with no owner nothing is destroyed. The notification is passed to the base in every
        /// case.
        /// </summary>
        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            if (arg.Reason == NotifyReason.Destroy)
            {
                for (int i = 0; i < ObjectList.Count; i++)
                {
                    if ((objNotifier == ObjectList[i].Object))
                    {
                        if (Owner == null)
                            break;
                        Owner.DestroyObject();
                        break;
                    }
                }
            }
            base.LinkRequestUpdate(objNotifier, arg);
        }

        public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestDestroy(objNotifier, arg);
        }
    }

    [Serializable]
    public class MultiObjectContainerChained : MultiObjectContainer
    {
        /// <summary>
        /// Defaults to closed, as does the one-argument constructor.
        /// </summary>
        private MultiObjectContainerChained() { Closed = true; }

        public MultiObjectContainerChained(ICollection collection) : base(collection) { Closed = true; }
        public MultiObjectContainerChained(ICollection collection, bool isClosed) : base(collection) { Closed = isClosed; }

        /// <summary>
        /// Number of pairs: a closed chain of 4 objects A..D gives 4 (A-B, B-C, C-D, D-A), an open
        /// one gives 3 without D-A.
        /// </summary>
        protected override int Count
        {
            get { return ObjectList.Count - (Closed ? 0 : 1); }
        }

        protected override IEnumerator<MultiObjectTarget> GetEnumerator()
        {
            return new MultiObjectEnumerator(this);
        }

        #region ClosedState Property

        private bool Closed { get; set; }

        [XmlElement("Closed")]
        public bool ClosedState
        {
            get
            {
                return Closed;
            }
            set
            {
                SetModified();
                Closed = value;
            }
        }

        #endregion

        #region MultiObjectEnumerator Class

        /// <summary>
        /// Yields one target per index from 0 to Count-1; outside that range Current returns a
        /// default MultiObjectTarget instead of throwing.
        /// </summary>
        private class MultiObjectEnumerator : IEnumerator<MultiObjectTarget>
        {
            public MultiObjectEnumerator(MultiObjectContainerChained container)
            {
                Container = container;
                Index = -1;
            }
            private MultiObjectContainerChained Container { get; set; }
            #region IEnumerator<MultiObjectTarget> Members

            public MultiObjectTarget Current
            {
                get
                {
                    if (Index < 0 ||
                        Container.Count <= Index)
                        return new MultiObjectTarget();
                    // The partner is the next object, or the first when Index is the last; with 3
                    // objects, index 2 pairs with index 0, which is only reached when closed.
                    return new MultiObjectTarget(
                        Container.ObjectList[Index].Object,
                        Container.ObjectList[Index == Container.ObjectList.Count - 1 ? 0 : Index + 1].Object,
                        Container.SwapActionBase);
                }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                Index = -1;
                Container = null;
            }

            #endregion

            #region IEnumerator Members

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Once past the end, Index is held at Count, so further calls keep returning false
            /// without growing Index.
            /// </summary>
            public bool MoveNext()
            {
                ++Index;
                int count = Container.Count;
                if (Index >= count)
                {
                    Index = count;
                    return false;
                }
                return true;
            }

            public void Reset()
            {
                // Rewinds to before the first pair, as in the constructor.
                Index = -1;
            }

            #endregion

            private int Index { get; set; }
        }

        #endregion
    }
}
