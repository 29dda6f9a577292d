using System;
using IXRANEX.Managed.History;
using IXRANEX.Managed.CAD ;
using IXRANEX.Managed.Tool;

namespace IXRANEX.Managed.DAFUL.History
{
    /// <summary>
    /// History event for removing a face from a face set.
    /// </summary>
    public class SetFaceRemoveEvent : HistoryEvent
    {
        #region private
        /// <summary>
        /// The event keeps only keys, not objects. The set and the face are looked up again by key
        /// on every undo and redo.
        /// </summary>
        private nuint m_keySet;
        private nuint m_keyTopology;
        #endregion

        #region constructor
        public SetFaceRemoveEvent(nuint ptrKey , nuint ptrKeyTopology)
        {
            m_keySet = ptrKey;
            m_keyTopology = ptrKeyTopology ;
        }
        #endregion

        #region HistoryEvent

        protected override void Clear(bool bReserveReferenceCount)
        {
            // Both keys are reset to zero whatever bReserveReferenceCount says.
            m_keySet = System.UIntPtr.Zero;
            m_keyTopology = System.UIntPtr.Zero;
        }

        /// <summary>
        /// Undo the removal by adding the face to the set again.
        /// </summary>
        /// <param name="args">
        /// The arguments need to undo the action.
        /// </param>
        protected override void Undo(HistoryEventArgs args)
        {
            SetFace set = ObjectBase.GetObjectByKey(m_keySet) as SetFace ;
            IXRANEX.Managed.CAD.Face obj = ObjectBase.GetObjectByKey(m_keyTopology) as IXRANEX.Managed.CAD.Face;
            set.TopologyList.Add(obj) ;
        }

        /// <summary>
        /// Redo the removal by removing the face from the set again.
        /// </summary>
        /// <param name="args">
        /// The arguments need to redo the action.
        /// </param>
        protected override void Redo(HistoryEventArgs args)
        {
            SetFace set = ObjectBase.GetObjectByKey(m_keySet) as SetFace;
            IXRANEX.Managed.CAD.Face obj = ObjectBase.GetObjectByKey(m_keyTopology) as IXRANEX.Managed.CAD.Face;
            set.RemoveFace(obj);
        }
        #endregion

        /// <summary>
        /// Both keys must be nonzero; a zero key throws ArgumentNullException before any lookup.
        /// </summary>
        internal static void RegisterFaceSetModified(nuint ptrSet ,nuint ptrTopology)
        {
            if (UIntPtr.Zero == ptrSet)
            {
                throw new ArgumentNullException("ptrSet");
            }
            if (UIntPtr.Zero == ptrTopology)
            {
                throw new ArgumentNullException("ptrTopology");
            }
            ObjectBase ob = ObjectBase.GetObjectByKey(ptrSet);
            Document doc = ob.Document;
            // If the set's document does not take events, nothing is recorded and the removal
            // cannot be undone.
            if(DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
            {
                DocumentCategoryAddRemoveEventBase.AddEventCore(doc, new SetFaceRemoveEvent(ptrSet, ptrTopology));
            }
        }
    }
}
