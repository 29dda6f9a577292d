/*
 * Stores four linked facet-generation values and six flags, reads and writes them as fixed-order
 * XML, and can convert itself into an AttributeGeometryRepresentation. Each value is held in a
 * Child owned by this object, and link notifications arrive at LinkRequestUpdate. That method
 * rejects negative values and, when a linked Variable is removed, replaces it with a plain
 * Variable that keeps the last value. Replace copies the values and flags across, fills the fields
 * this class lacks, and swaps the container entry "DFGOption" for a "GeometryRepresentation"
 * entry. The approx-evaluation flag is stored inverted.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    #pragma warning disable
    [Obsolete]
    #pragma warning restore
    public class AttributeDFGOption : AttributeBase, System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// Each Child is constructed with this object as its owner, and all property access goes
        /// through them, so the four must exist before Initialize or any setter runs.
        /// </summary>
        private Child<Variable, LinkContainer.Update> m_childMaxGridLine;
        private Child<Variable, LinkContainer.Update> m_childMaxFacetSize;
        private Child<Variable, LinkContainer.Update> m_childAngularTolerance;
        private Child<Variable, LinkContainer.Update> m_childFacetAspectRatio;

        private bool m_bUseDefault;
        private bool m_bUseMaximumGridLine;
        private bool m_bUseMaximumFacetSize;
        private bool m_bUseSurfaceAngularTolerance;
        private bool m_bUseFacetAspectRatio;
        /// <summary>
        /// Stored inverted: true means approx evaluation is off. Because of this, Initialize's true
        /// yields UseApprox_eval false.
        /// </summary>
        private bool m_bDoNotUseApprox_eval;

        public AttributeDFGOption()
        {
            m_childMaxGridLine = new Child<Variable, LinkContainer.Update>(this);
            m_childMaxFacetSize = new Child<Variable, LinkContainer.Update>(this);
            m_childAngularTolerance = new Child<Variable, LinkContainer.Update>(this);
            m_childFacetAspectRatio = new Child<Variable, LinkContainer.Update>(this);

            Initialize();
        }

        /// <summary>
        /// Same as the parameterless constructor, except that the UseDefault value chosen by
        /// Initialize (true) is then replaced by the argument.
        /// </summary>
        public AttributeDFGOption(bool bUseDefault)
        {
            m_childMaxGridLine = new Child<Variable, LinkContainer.Update>(this);
            m_childMaxFacetSize = new Child<Variable, LinkContainer.Update>(this);
            m_childAngularTolerance = new Child<Variable, LinkContainer.Update>(this);
            m_childFacetAspectRatio = new Child<Variable, LinkContainer.Update>(this);

            Initialize();
            m_bUseDefault = bUseDefault;
        }

        /// <summary>
        /// Skips Initialize, so every value and flag comes from the arguments. bDoNotUseApprox_eval
        /// is stored as given, so passing true makes UseApprox_eval false.
        /// </summary>
        public AttributeDFGOption(Variable varMaxGridLine,
                                Variable varMaxFacetSize,
                                Variable varAngularTolerance,
                                Variable varFacetAspectRatio,
                                bool bUseDefault,
                                bool bUseMaximumGridLine,
                                bool bUseMaximumFacetSize,
                                bool bUseSurfaceAngularTolerance,
                                bool bUseFacetAspectRatio,
                                bool bDoNotUseApprox_eval)
        {
            m_childMaxGridLine = new Child<Variable, LinkContainer.Update>(this);
            m_childMaxFacetSize = new Child<Variable, LinkContainer.Update>(this);
            m_childAngularTolerance = new Child<Variable, LinkContainer.Update>(this);
            m_childFacetAspectRatio = new Child<Variable, LinkContainer.Update>(this);

            this.MaximumGridLine = varMaxGridLine;
            this.MaximumFacetSize = varMaxFacetSize;
            this.SurfaceAngularTolerance = varAngularTolerance;
            this.FacetAspectRatio = varFacetAspectRatio;
            this.m_bUseDefault = bUseDefault;
            this.m_bUseMaximumGridLine = bUseMaximumGridLine;
            this.m_bUseMaximumFacetSize = bUseMaximumFacetSize;
            this.m_bUseSurfaceAngularTolerance = bUseSurfaceAngularTolerance;
            this.m_bUseFacetAspectRatio = bUseFacetAspectRatio;
            this.m_bDoNotUseApprox_eval = bDoNotUseApprox_eval;
        }

        #region //-IXmlSerializable member-

        public virtual System.Xml.Schema.XmlSchema GetSchema() 
        {
            return null;
        }

        /// <summary>
        /// Reads the layout that WriteXml produces, in the same order. Elements are located by name
        /// and then by sibling order, so a reordered or missing Use* element makes
        /// ReadElementString throw an XmlException.
        /// </summary>
        public virtual void ReadXml( System.Xml.XmlReader reader ) 
        {
            reader.MoveToContent();
            // Reading through a subtree reader keeps every read inside this element, and the outer
            // reader's position is settled in one place when the subtree reader is closed.
            System.Xml.XmlReader subtreeReader = reader.ReadSubtree();
            try
            {
                // Each Variable reads its own content starting at its element. MoveToElement then
                // brings the reader back from any attribute to that element, so the sibling search
                // starts from the right node.
                subtreeReader.ReadToDescendant( "MaximumGridLine" );
                this.MaximumGridLine.ReadXml( subtreeReader );
                subtreeReader.MoveToElement();

                subtreeReader.ReadToNextSibling( "MaximumFacetSize" );
                this.MaximumFacetSize.ReadXml( subtreeReader );
                subtreeReader.MoveToElement();

                subtreeReader.ReadToNextSibling( "SurfaceAngularTolerance" );
                this.SurfaceAngularTolerance.ReadXml( subtreeReader );
                subtreeReader.MoveToElement();

                subtreeReader.ReadToNextSibling( "FacetAspectRatio" );
                this.FacetAspectRatio.ReadXml( subtreeReader );
                subtreeReader.MoveToElement();

                subtreeReader.ReadToNextSibling( "UseDefault" );
                // ReadElementString() with no name reads the current element, which is UseDefault
                // after the sibling search. Each later call reads the next element and checks its
                // name. bool.Parse accepts the "True"/"False" text that bool.ToString writes.
                this.UseDefault = bool.Parse( subtreeReader.ReadElementString() );
                this.UseMaximumGridLine = bool.Parse( subtreeReader.ReadElementString( "UseMaximumGridLine" ) );
                this.UseMaximumFacetSize = bool.Parse( subtreeReader.ReadElementString( "UseMaximumFacetSize" ) );
                this.UseSurfaceAngularTolerance = bool.Parse( subtreeReader.ReadElementString( "UseSurfaceAngularTolerance" ) );
                this.UseFacetAspectRatio = bool.Parse( subtreeReader.ReadElementString( "UseFacetAspectRatio" ) );
                this.UseApprox_eval = bool.Parse( subtreeReader.ReadElementString( "UseApprox_eval" ) );
            }
            finally
            {
                // Closing the subtree reader moves the outer reader to this element's end. Any
                // whitespace after it is then skipped so the caller lands on content.
                subtreeReader.Close();

                if (reader.NodeType == XmlNodeType.Whitespace)
                {
                    reader.MoveToContent();
                }
            }
        }

        /// <summary>
        /// Writes each Variable inside a wrapper element, with the Variable writing its own
        /// content. Then it writes the six flags as "True"/"False" text, where UseApprox_eval is
        /// the negation of the stored field. ReadXml depends on this exact order.
        /// </summary>
        public virtual void WriteXml( System.Xml.XmlWriter writer ) 
        {
            writer.WriteStartElement( "MaximumGridLine" );
            this.MaximumGridLine.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteStartElement( "MaximumFacetSize" );
            this.MaximumFacetSize.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteStartElement( "SurfaceAngularTolerance" );
            this.SurfaceAngularTolerance.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteStartElement( "FacetAspectRatio" );
            this.FacetAspectRatio.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteElementString( "UseDefault", this.UseDefault.ToString() );
            writer.WriteElementString( "UseMaximumGridLine", this.UseMaximumGridLine.ToString() );
            writer.WriteElementString( "UseMaximumFacetSize", this.UseMaximumFacetSize.ToString() );
            writer.WriteElementString( "UseSurfaceAngularTolerance", this.UseSurfaceAngularTolerance.ToString() );
            writer.WriteElementString( "UseFacetAspectRatio", this.UseFacetAspectRatio.ToString() );
            writer.WriteElementString( "UseApprox_eval", this.UseApprox_eval.ToString() );
        }
        #endregion

        /// <summary>
        /// Validation runs first for every notification, removals included. Any of the four values
        /// below zero throws a DFException with a localized message; for example, a
        /// SurfaceAngularTolerance of -1.0 aborts before anything else runs. Zero passes.
        /// </summary>
        public override void LinkRequestUpdate(Object objNotifier, IXRANEX.Managed.LinkEventArgs arg)
        {
            if (0.0 > this.MaximumGridLine.Value)
            {
                throw new DFException( Utility.Resource.GetText( "ID_MSG_InvalidMaximumGridLine" ) );
            }

            if (0.0 > this.MaximumFacetSize.Value)
            {
                throw new DFException( Utility.Resource.GetText( "ID_MSG_InvalidMaximumFacetSize" ) );
            }

            if (0.0 > this.SurfaceAngularTolerance.Value)
            {
                throw new DFException(Utility.Resource.GetText("ID_MSG_InvalidSurfaceAngularTolerance"));
            }

            if (0.0 > this.FacetAspectRatio.Value)
            {
                throw new DFException(Utility.Resource.GetText("ID_MSG_InvalidFacetAspectRatio"));
            }

            // When a Remove destroy comes from one of the four held Variables, that Variable is
            // replaced by a new one built from its current Value, so the number survives the lost
            // link. Other destroy types, or a notifier that matches none of the four, change
            // nothing and skip the base handler. Only non-destroy notifications reach the base.
            DestroyEventArgs destroyArgs = arg as DestroyEventArgs;
            if (null != destroyArgs)
            {
                if (DestroyType.Remove == destroyArgs.Type)
                {
                    if (objNotifier == this.MaximumGridLine)
                    {
                        this.MaximumGridLine = new Variable(this.MaximumGridLine.Value);
                    }
                    else if (objNotifier == this.MaximumFacetSize)
                    {
                        this.MaximumFacetSize = new Variable(this.MaximumFacetSize.Value);
                    }
                    else if (objNotifier == this.SurfaceAngularTolerance)
                    {
                        this.SurfaceAngularTolerance = new Variable(this.SurfaceAngularTolerance.Value);
                    }
                    else if (objNotifier == this.FacetAspectRatio)
                    {
                        this.FacetAspectRatio = new Variable(this.FacetAspectRatio.Value);
                    }
                }
            }
            else
            {
                base.LinkRequestUpdate(objNotifier, arg);
            }
        }

        protected void Initialize()
        {
            this.MaximumGridLine = new Variable("512");
            this.MaximumFacetSize = new Variable("0.0");
            this.SurfaceAngularTolerance = new Variable("15.0");
            this.FacetAspectRatio = new Variable("0.0");
            this.m_bUseDefault = true;
            this.m_bUseMaximumGridLine = false;
            this.m_bUseMaximumFacetSize = true;
            this.m_bUseSurfaceAngularTolerance = true;
            this.m_bUseFacetAspectRatio = true;
            this.m_bDoNotUseApprox_eval = true;
        }

        /// <summary>
        /// Builds an AttributeGeometryRepresentation and swaps it into the container under
        /// "GeometryRepresentation" in place of "DFGOption". Values are copied as String text into
        /// the new attribute's own Variables rather than by handing over these Variables.
        /// </summary>
        internal void Replace(IAttributeContainer attrCont)
        {
            AttributeGeometryRepresentation attrGeo = new AttributeGeometryRepresentation();
            // Initialize runs first so the new attribute's Variables exist and hold defaults
            // before the four copied strings overwrite them.
            attrGeo.Initialize();

            attrGeo.MaximumGridLine.String = this.MaximumGridLine.String;
            attrGeo.MaximumFacetSize.String = this.MaximumFacetSize.String;
            attrGeo.SurfaceAngularTolerance.String = this.SurfaceAngularTolerance.String;
            attrGeo.FacetAspectRatio.String = this.FacetAspectRatio.String;

            // not defined in AttributeDFGOption
            attrGeo.MinimumUGridLine = new Variable("0.0");
            attrGeo.MinimumVGridLine = new Variable("0.0");
            attrGeo.SurfaceTolerance = new Variable("0.0");
                
            attrGeo.UseMaximumGridLine = this.UseMaximumGridLine;
            attrGeo.UseMaximumFacetSize = this.UseMaximumFacetSize;
            attrGeo.UseSurfaceAngularTolerance = this.UseSurfaceAngularTolerance;
            attrGeo.UseFacetAspectRatio = this.UseFacetAspectRatio;
            attrGeo.UseGRID_TO_EDGES = this.UseApprox_eval; // AttributeDFGOption.UseApprox_eval means "Use Grid To Edge", not "Use Approx_eval"
            attrGeo.UseApprox_eval = this.UseApprox_eval;   // AttributeDFGOption.UseApprox_eval means "Use Grid To Edge", not "Use Approx_eval"

            // not defined in AttributeDFGOption
            attrGeo.UseMinimumUGridLine = false;
            attrGeo.UseMinimumVGridLine = false;
            attrGeo.UseSurfaceTolerance = false;
            attrGeo.UseFaceOption = false;

            // UseDefault carries over as UseDefaultValues.
            attrGeo.UseDefaultValues = this.m_bUseDefault;

            attrCont.Attributes.Remove("DFGOption");
            attrCont.Attributes.Add("GeometryRepresentation", attrGeo);
        }

        #region -Properties-
        /// <summary>
        /// These Variable properties read and write through their Child and do not call SetModified
        /// themselves.
        /// </summary>
        public Variable MaximumGridLine
        {
            get { return m_childMaxGridLine.Object; }
            set { this.m_childMaxGridLine.Object = value; }
        }

        public Variable MaximumFacetSize
        {
            get { return m_childMaxFacetSize.Object; }
            set { this.m_childMaxFacetSize.Object = value; }
        }

        public Variable SurfaceAngularTolerance
        {
            get { return m_childAngularTolerance.Object; }
            set { this.m_childAngularTolerance.Object = value; }
        }

        public Variable FacetAspectRatio
        {
            get { return m_childFacetAspectRatio.Object; }
            set { this.m_childFacetAspectRatio.Object = value; }
        }

        /// <summary>
        /// The boolean setters only assign the field; none of them calls SetModified.
        /// </summary>
        public bool UseDefault
        {
            get { return m_bUseDefault; }
            set { this.m_bUseDefault = value; }
        }

        public bool UseMaximumGridLine
        {
            get { return m_bUseMaximumGridLine; }
            set { this.m_bUseMaximumGridLine = value; }
        }

        public bool UseMaximumFacetSize
        {
            get { return m_bUseMaximumFacetSize; }
            set { this.m_bUseMaximumFacetSize = value; }
        }

        public bool UseSurfaceAngularTolerance
        {
            get { return m_bUseSurfaceAngularTolerance; }
            set { this.m_bUseSurfaceAngularTolerance = value; }
        }

        public bool UseFacetAspectRatio
        {
            get { return m_bUseFacetAspectRatio; }
            set { this.m_bUseFacetAspectRatio = value; }
        }

        /// <summary>
        /// Get returns the negation of the stored field, and set stores the negation of the value.
        /// </summary>
        public bool UseApprox_eval
        {
            get { return !m_bDoNotUseApprox_eval; }
            set { this.m_bDoNotUseApprox_eval = !value; }
        }
        #endregion
    };
}
