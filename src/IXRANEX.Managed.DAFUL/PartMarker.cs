/*
 * Defines a marker that belongs to a parent solid, tracked through a link that is rebuilt after
 * deserialization if it is missing. When the parent solid reports that it is being destroyed, the
 * marker follows it. Depending on the innermost nested event argument, it either forwards a
 * destroy request or destroys itself. The marker also adds a ReferencePartMarker for itself when
 * references are built. It can check a marker name against assembled bodies that use its document
 * as their original, showing an error dialog on a clash. The parent link is written to XML under a
 * ParentSolid element through a Linker-typed property.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable()]
    public class PartMarker : Marker, IReferencable, IChildItem
    {
        #region Public Constructor

        /// <summary>
        /// Both constructors create the parent link with this marker as its owner, so ParentSolid
        /// and _ParentSolid always have a link to use.
        /// </summary>
        public PartMarker()
            : base()
        {
            this.lnkParentSolid = new Link<IPartMarkerParent, ObjectBase.Update, ObjectBase.Update, ObjectBase.None>(this);
        }

        public PartMarker(string strName)
            : base(strName)
        {
            this.lnkParentSolid = new Link<IPartMarkerParent, ObjectBase.Update, ObjectBase.Update, ObjectBase.None>(this);
        }

        #endregion


        #region Implementation of IReference

        void IReferencable.MakeReference(LinkedList<Reference> lstRef)
        {
            
            lstRef.AddLast( new ReferencePartMarker(this));
        
        }
        
        #endregion

        public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
        {
            base.LinkRequestUpdate(objNotifier, arg);

            // Only destruction notices from the current parent solid are handled here. All other
            // updates get base handling alone.
            if (arg.Reason == NotifyReason.DestroyingObject && (this.ParentSolid == objNotifier))
            {
                // Any exception raised while following the parent's destruction is caught and
                // dropped, so the notification returns normally.
                try
                {
                    LinkEventArgs event_arg = arg;
                    if (arg != null && arg.InnerEventArgument != null)
                    {
                        // Walks to the innermost nested argument. For example, with arg → A → B
                        // and B having no inner argument, event_arg ends as B.
                        do
                        {
                            event_arg = event_arg.InnerEventArgument;
                        }
                        while (event_arg.InnerEventArgument != null);
                    }

                    // If the innermost cause is a destroy, the outer argument is passed on with a
                    // null notifier. Any other cause destroys the marker directly.
                    if (event_arg is DestroyEventArgs)
                    {
                        this.LinkRequestDestroy(null, arg);
                    }
                    else
                    {
                        
                        base.DestroyObject();
                    }
                }
                catch (Exception)
                {
                }
                
            }
        }

        /// <summary>
        /// Returns true at the first matching marker, after showing a modal error box with the name
        /// formatted into the resource text. A match is a marker on an assembled body whose
        /// instance's assembly has this document as its original, with a name equal to strMarName
        /// by ordinal, case-sensitive comparison. Returns false when no such marker exists,
        /// including when there are no assemblies.
        /// </summary>
        public bool IsExistNameInAssemblyBody(string strMarName)
        {
            IXRANEX.Managed.Document3D assemDoc = this.Document as IXRANEX.Managed.Document3D;
                       
            
            foreach (IXRANEX.Managed.Assembly assem in assemDoc.GetAssembly())
            {
                IXRANEX.Managed.Document3D docGetBody = assem.Document as IXRANEX.Managed.Document3D;

                foreach (IXRANEX.Managed.ObjectBase obj in docGetBody["Body"])
                {
                    IXRANEX.Managed.DAFUL.AssembledBody rb = obj as IXRANEX.Managed.DAFUL.AssembledBody;
                    // Bodies placed from other original documents are skipped, so only placements
                    // of this document are checked.
                    if ((null == rb) ||
                        !(rb.Instance.Assembly.OriginalDocument == assemDoc))
                    {
                        continue;
                    }

                    foreach (Marker marker in rb.PropertyOfAssembledBody.Markers)
                    {
                        if (marker.Name.Equals(strMarName))
                        {
                            string strErrorHeader = IXRANEX.Managed.Utility.Resource.GetText("ID_CAPTION_ERROR");
                            string strFormat = IXRANEX.Managed.Utility.Resource.GetText("ID_ERR_EntityNameInAssemblyBody");
                            string strMessage = string.Format(strFormat, strMarName);

                            MessageBox.Show(strMessage, strErrorHeader, MessageBoxButtons.OK,MessageBoxIcon.Error);
                            
                            return true;
                        }
                    }
                }  
            }
         
            return false;
        }

        #region Overide implementation of INavigatorItem
        /// <summary>
        /// get    : Set the data for model navigator.
        /// </summary>
        /// <param name="xmlDom">parent DOM document</param>
        /// <param name="xmlEle">parent DOM element</param>
        /// <param name="bHasChild">if this object has child,true</param>
        /// <returns>if this object created</returns>
        protected override bool GetModelNavigatorInformationImpl(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, bool bHasChild)
        {
            return ((INavigatorItem)this).GetModelNavigatorInformationBase(xmlDom, xmlEle, bHasChild);
        }
        #endregion


        #region Serialize
        /// <summary>
        /// If the link is null after deserialization, it is recreated with this marker as owner
        /// before base handling runs.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            if (this.lnkParentSolid == null)
            {
                this.lnkParentSolid = new Link<IPartMarkerParent, ObjectBase.Update, ObjectBase.Update, ObjectBase.None>(this);
            }

            base.OnDeserialization(sender);
        }

        #endregion


        #region Link

        #region Properties - for Binder

        [XmlIgnore()]
        public IPartMarkerParent ParentSolid
        {
            get
            { 
                return this.lnkParentSolid.Object;
            }
            set
            { 
                this.lnkParentSolid.Object = value; 
            }
        }

        /// <summary>
        /// XML serialization reads and writes the parent link here under the ParentSolid element.
        /// The setter copies only the target object into the existing link, so the link keeps this
        /// marker as its owner.
        /// </summary>
        [XmlElement("ParentSolid", typeof(Linker<IPartMarkerParent>))]
        public Linker<IPartMarkerParent> _ParentSolid
        {
            get { return this.lnkParentSolid; }
            set { this.lnkParentSolid.Object = value.Object; }
        }

        #endregion

        #endregion

        /// <summary>
        /// Link to the owning solid. It is created in each constructor and, when missing, on
        /// deserialization, and both properties read and write it.
        /// </summary>
        private Link<IPartMarkerParent, ObjectBase.Update, ObjectBase.Update, ObjectBase.None> lnkParentSolid;
    }
}
