/*
 * Recalculates part mass properties after undoing or redoing the addition of a body to a part.
 * AddBodyToPart records an AddBodyToPartEvent for the document only when that document's history
 * can take events. The event's own undo, redo and clear do nothing. Afterwards it passes the body
 * key to the document's RecalcMassAddon. When the addon processes, it resolves each collected key
 * to an object and asks the mass property info of that object's part document to recalculate.
 */
using System;
using System.Collections.Generic;

using IXRANEX.Managed.History;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;

namespace IXRANEX.Managed.DAFUL.History
{
    public class RecalcMassAddon : IXRANEX.Managed.History.ObjectBaseAddon
    {
        public RecalcMassAddon() : base() { }

        /// <summary>
        /// A key is skipped when its object no longer resolves, or when the object's document is
        /// not a PartDocument or has no mass property info. Base processing runs once every key has
        /// been handled.
        /// </summary>
        protected override void Process(object o, HistoryEventArgs args)
        {
            IXRANEX.Managed.ObjectBase obj;
            foreach (UIntPtr key in List)
            {

                obj = ObjectBase.GetObjectByKey(key);

                if (null != obj && 
                    null != obj.Document as IXRANEX.Managed.DAFUL.PartDocument &&
                    null != ((PartDocument)obj.Document).MassPropertyInfo)
                 {
                     ((PartDocument)obj.Document).MassPropertyInfo.RecalcMassProp();
                }
            }

            base.Process(o, args);
        }

    }

    public class AddBodyToPartEvent : HistoryEvent
    {
        IXRANEX.Managed.Document m_doc;
        UIntPtr m_key;
        public AddBodyToPartEvent(IXRANEX.Managed.Document doc, UIntPtr key)
        {
            m_doc = doc;
            m_key = key;
        }


        protected override void Undo(HistoryEventArgs args)
        {
           
        }

        protected override void Redo(HistoryEventArgs args)
        {
                      
        }

        protected override void Clear(bool bReserveReferenceCount)
        {

        }

        protected override void AfterUndo(HistoryEventArgs args)
        {
            base.AfterUndo(args);

            IXRANEX.Managed.History.IHistorySupport support = m_doc;

            // The addon is looked up by type in the history manager of the document given at
            // construction. The key is therefore queued for that document's recalculation.
            RecalcMassAddon addon = (support.HistoryManager.GetAddon(typeof(RecalcMassAddon))) as RecalcMassAddon;
            addon.AddEntity(m_key);
        }

        protected override void AfterRedo(HistoryEventArgs args)
        {
            // Redo needs the same follow-up as undo, so mass properties are recalculated in both
            // directions.
            AfterUndo(args);
        }

        internal static void AddBodyToPart(IXRANEX.Managed.Document doc, UIntPtr keyPtr)
        {
            if (null == doc)
            {
                throw new System.ArgumentNullException("doc");
            }

            // A zero key is treated like a missing argument and raises ArgumentNullException.
            if (UIntPtr.Zero == keyPtr)
            {
                throw new System.ArgumentNullException("keyPtr");
            }

            // When the document's history cannot take an event, nothing is recorded, and no later
            // recalculation is queued for this key.
            if (IXRANEX.Managed.History.DocumentCategoryAddRemoveEventBase.IsAvailableEvent(doc))
            {
                DocumentCategoryAddRemoveEventBase.AddEventCore(doc,new AddBodyToPartEvent(doc,keyPtr));                
            }
        }
    }

}
