/*
 * Wraps three CAD calculations, mass property recalculation, bounding box and curve-set profile
 * points, in OperationBase subclasses that the static helpers run through StartSessionAndWait with
 * SkipClearTemporaryLinkContainer set, then read the results back from the operation. Also defines
 * the sealed Ground body, whose property holds a center marker, further Markers and Geom bodies.
 * On deserialization Ground moves its center marker to the origin with identity orientation if it
 * was elsewhere. Its navigator, reference, transform, containment and layer members mostly loop
 * over those bodies and markers.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

using IXRANEX.Managed;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Collections;
using IXRANEX.Managed.CAD;
using IXRANEX.Managed.Operation;
using IXRANEX.Managed.Utility;
using static IXRANEX.Managed.Unit;

namespace IXRANEX.Managed.DAFUL
{
	public class CADOperation
    {
        /// <summary>
        /// Execute only forwards to the mass property object passed to the constructor.
        /// </summary>
        public class RecalcMassPropOp : OperationBase
        {
            PartDocument.MassProperty m_mp;
            public RecalcMassPropOp()
            {
            }
            public RecalcMassPropOp( PartDocument.MassProperty mp )
            {
                m_mp = mp;
            }
            public override void Execute()
            {
                m_mp.RecalcMassProp();
            }
            public override string Name
            {
                get
                {
                    return Resource.GetText("ID_OPERATION_ReCalc_MassProp");
                }
            }

            public override bool IsHistoryMerge
            {
                get { return true; }
            }
        }
        /// <summary>
        /// The object initializer sets SkipClearTemporaryLinkContainer before the operation is
        /// started.
        /// </summary>
        public static void RecalcMassProp( PartDocument.MassProperty mp)
        {
            OperationBase.StartSessionAndWait(new RecalcMassPropOp( mp) { SkipClearTemporaryLinkContainer = true });
        }

        public class CalcBoundingBoxOp : OperationBase
        {
            PartDocument m_docPart;
            IDesignFrame m_designFrame;
            /// <summary>
            /// Three-element buffer made in both constructors and passed by ref, so CalcBoundingBox
            /// may fill it or replace it.
            /// </summary>
            double[] m_ardResult;

            public CalcBoundingBoxOp()
            {
                m_ardResult = new double[3];
            }
            public CalcBoundingBoxOp(
                PartDocument docPart, 
                IDesignFrame designFrame )
            {
                m_docPart = docPart;
                m_designFrame = designFrame;
                m_ardResult = new double[3];
            }
            public override void Execute()
            {
                m_docPart.CalcBoundingBox( m_designFrame, ref m_ardResult );
            }

            public override string Name
            {
                get
                {
                    return Resource.GetText("ID_OPERATION_Calc_Bounding");
                }
            }

            public override bool IsHistoryMerge
            {
                get { return true; }
            }
            
            public double[] Result 
            {
                get
                {
                    return m_ardResult;
                }
            }
        }

        /// <summary>
        /// Result is read only after StartSessionAndWait returns.
        /// </summary>
        public static double[] CalcBoundingBox(
            PartDocument docPart, 
            IDesignFrame designFrame)
        {
            CalcBoundingBoxOp op = new CalcBoundingBoxOp(docPart, designFrame);
            op.SkipClearTemporaryLinkContainer = true;
            OperationBase.StartSessionAndWait(op);
            return op.Result;
        }

        public class ProfilePointOfCurvesetOp : OperationBase//not calcBoundingBox
        {
            bool m_bCloseLoop;
            List<VectorBase> m_lst;
            IContactableRigid2D m_curvset;
            int m_NumOfProfile;
            public ProfilePointOfCurvesetOp()
            {
            }
            public ProfilePointOfCurvesetOp(
                IContactableRigid2D curveset)
            {
                m_curvset = curveset;
                m_lst = new List<IXRANEX.Managed.VectorBase>();
            }
            public override void Execute()
            {
                m_NumOfProfile = m_curvset.GetProfilePoint( ref m_bCloseLoop, ref m_lst);
            }

            public override string Name
            {
                get
                {
                    return Resource.GetText("ID_OPERATION_Calc_Bounding");
                }
            }

            public override bool IsHistoryMerge
            {
                get { return true; }
            }

            /// <summary>
            /// Copies the stored results out: the caller's list reference is replaced by the
            /// operation's own list rather than filled.
            /// </summary>
            public int  GetProfileResult(ref bool bCloseLoop, ref List<VectorBase> lst)
            {
                bCloseLoop = m_bCloseLoop;
                lst = m_lst;
                return m_NumOfProfile;
            }
        }

        /// <summary>
        /// The incoming bCloseLoop and lst values are not read; both are overwritten with the
        /// operation's results.
        /// </summary>
        public static int GetProfilePointOfCurveset(
            IContactableRigid2D curveset, ref bool bCloseLoop, ref List<VectorBase> lst )
        {
            ProfilePointOfCurvesetOp op = new ProfilePointOfCurvesetOp(curveset);
            op.SkipClearTemporaryLinkContainer = true;
            OperationBase.StartSessionAndWait(op);
            return op.GetProfileResult(ref bCloseLoop, ref lst );
        }
    }

    [Serializable]
    public sealed class Ground : BodyBase<GroundBodyProperty>, IHasBuilder, IDrawIcon, ITransformable, IGeometryContainer,IHasCenterMarkerForGround 
    {
        /// <summary>
        /// NonSerialized, so it is not saved; it becomes true only when OnDeserialization has to
        /// reset the center marker, and is reported through IsZeroPosition.
        /// </summary>
        [NonSerialized]
        bool m_bZeroPosition;

        public Ground()
        {
            m_bZeroPosition = false;
        }

        public Ground( string strName )
            : base( strName )
        {
            // The named constructor and Initialize both set this ground as the center marker's
            // parent connectable.
            Property.CenterMarker.ParentConnectable = this;
            m_bZeroPosition = false;
        }

        public override void Initialize( ConvertFactor factor )
        {
            base.Initialize( factor );
            Property.CenterMarker.ParentConnectable = this;
        }

        /// <summary>
        /// Resets the center marker after loading. Example: a marker saved at (1,2,3) fails the
        /// position check, gets a new TransformPointAndOrientation at (0,0,0) with the 3x3
        /// identity, sets m_bZeroPosition and requests a redraw; a marker already at the origin
        /// with identity orientation is left as is.
        /// </summary>
        protected override void OnDeserialization(object sender)
        {
            base.OnDeserialization(sender);
            VectorBase zero_vect = new Vector();
             double[] unit = new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
             OrientationBase unit_mat = new OrientationMatrix(new OMatrix(unit));
             for (uint i = 0; i < 3; i++)
             {
                 zero_vect[i] = 0;
             }
             if (Property.CenterMarker.Transformation.Position != zero_vect || Property.CenterMarker.Transformation.Orientation != unit_mat.Value)
             {
                 PointBase ptZero = new PointExpression(zero_vect);
                 TransformBase ctbMarker = new TransformPointAndOrientation(ptZero, unit_mat);
                 Property.CenterMarker.Transformation = ctbMarker;
                 this.m_bZeroPosition = true;
                 Property.CenterMarker.LinkRequestUpdate(null, new LinkEventArgs(NotifyReason.Redraw));
             }
        }

        /// <summary>
        /// Static, so the name is shared by every Ground and starts as "Ground".
        /// </summary>
        public static string GroundName
        {
            get
            {
                return g_strGroundName;
            }
            set
            {
                g_strGroundName = value;
            }
        }
        /// <summary>
        /// Returns false only for a null marker, which makes the callers stop and report failure.
        /// </summary>
        private bool GetMarkerModelNavigatorInfo(XmlDocument xmlDom, XmlElement xmlEle, Marker marker)
        {
            if (marker == null)
                return false;
            ((INavigatorItem)marker).GetModelNavigatorInformationImpl(xmlDom, xmlEle, false);
            return true;
        }
        /// <summary>
        /// Stops at the first marker that fails; an empty dictionary gives true.
        /// </summary>
        public bool GetMarkerArrayModelNavigatorInfo(XmlDocument xmlDom, XmlElement xmlEle, NamedObjectDictionary<Marker> arMarker)
        {
            foreach (Marker marker in arMarker)
            {
                if (!GetMarkerModelNavigatorInfo(xmlDom, xmlEle, marker))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Ensures the ground has the AttributeNotDeleteFromNavigator attribute before the base
        /// writes its entry. With bHasChild it then adds a Marker group holding the center marker
        /// and the other markers, followed by a Geometry group with entries from the bodies.
        /// </summary>
        protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
        {
            if (!this.Attributes.ContainsKey("AttributeNotDeleteFromNavigator"))
                this.Attributes.Add("AttributeNotDeleteFromNavigator", new AttributeNotDeleteFromNavigator());
            if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
                return false;

            if (bHasChild)
            {
                GroundBodyProperty pty = Property;
                XmlElement xmlGroupEle = xmlDom.CreateElement("GroupInfo");
                xmlGroupEle.SetAttribute("name", "Marker");
                xmlGroupEle.SetAttribute("type", typeof(Marker).ToString());
                xmlGroupEle.SetAttribute("use_name", "name");
                // A null center marker ends the method with false before the Marker group is
                // appended.
                if (!GetMarkerModelNavigatorInfo(xmlDom, xmlGroupEle, pty.CenterMarker))
                    return false;
                xmlEle.AppendChild(xmlGroupEle);
                if (pty.Markers.Count > 0)
                {
                    NamedObjectDictionary<Marker> arMarkers = pty.Markers;
                    foreach (Marker marker in arMarkers)
                    {
                        if (!GetGeneralMarkerInfo(xmlDom, xmlGroupEle, marker))
                            return false;
                        xmlEle.AppendChild(xmlGroupEle);
                    }
                }

                XmlElement xmlGeoEle = xmlDom.CreateElement("GroupInfo");
                xmlGeoEle.SetAttribute("type", "Geometry");
                xmlGeoEle.SetAttribute("use_name", "type");
                // The return value of GetGeomModelNavigatorInfo is not checked here.
                foreach (Body bod in pty.Geom)
                {
                    this.GetGeomModelNavigatorInfo(xmlDom, xmlGeoEle, pty, bod);
                }
                xmlEle.AppendChild(xmlGeoEle);
            }
            return true;
        }

        /// <summary>
        /// Writes one EntityInfo only for bodies that have a builder, keyed by the body key in hex,
        /// so key 255 becomes "0xFF"; the class name serves as both feat_name and type. Always
        /// returns true.
        /// </summary>
        protected override bool GetGeomModelNavigatorInfo(XmlDocument xmlDom, XmlElement xmlEle, BodyProperty bodyProp, Body body)
        {
            XmlElement xmlEntityEle = xmlDom.CreateElement("EntityInfo");
            if (body.Builder != null)
            {
                string szKey = "0x" + body.Key.ToUInt64().ToString("X");
                string szTypeName = body.GetType().Name;
                xmlEntityEle.SetAttribute("key", szKey);
                xmlEntityEle.SetAttribute("feat_name", szTypeName);
                xmlEntityEle.SetAttribute("type", szTypeName);
                xmlEntityEle.SetAttribute("use_name", "feat_name");
                xmlEle.AppendChild(xmlEntityEle);
            }
            return true;
        }

        /// <summary>
        /// Ground itself is not referencable; MakeReferenceImpl lets each Geom body add its own
        /// references and adds one ReferenceMarker per entry in Markers, not for the center marker.
        /// </summary>
        protected sealed override bool ReferencableImpl
        {
            get { return false; }
        }

        protected sealed override void MakeReferenceImpl(LinkedList<Reference> lstRef)
        {
            foreach (Body bod in Property.Geom)
            {
                ((IReferencable)bod).MakeReference(lstRef);
            }
            foreach (Marker mkr in Property.Markers)
            {
                lstRef.AddLast(new ReferenceMarker(mkr));
            }
        }

        /// <summary>
        /// Returns a new array holding the same bodies in Geom order.
        /// </summary>
        public ObjectBase[] GetBuilder()
        {
            int nCount = Property.Geom.Length;
            ObjectBase[] ar = new ObjectBase[nCount];
            for (int i = 0; i < nCount; i++)
            {
                ar[i] = Property.Geom[i];
            }
            return ar;
        }

        /// <summary>
        /// Redraw requests go to the center marker and each marker; the bodies are not asked here.
        /// </summary>
        public void ReDraw()
        {
            Property.CenterMarker.LinkRequestUpdate(null, new LinkEventArgs(NotifyReason.Redraw));
            foreach(Marker mkr in this.Property.Markers)
                mkr.LinkRequestUpdate(null, new LinkEventArgs(NotifyReason.Redraw));
        }

        void IDrawIcon.ReDrawForHistory()
        {
            ReDraw();
        }

        /// <summary>
        /// Each body answers the query in turn; the ground adds no condition of its own.
        /// </summary>
        void ITransformable.CanBeTransformed(QueryTransform query)
        {
            foreach (Body bod in Property.Geom)
            {
                ITransformable itf = bod;
                if (itf != null)
                    itf.CanBeTransformed(query);
            }
        }

        void ITransformable.Transform(TMatrix matT)
        {
            for (int i = 0; i < Property.Geom.Length; i++)
            {
                ((ITransformable)Property.Geom[i]).Transform(matT);
            }
        }

        /// <summary>
        /// Linear search by key, returning true at the first match.
        /// </summary>
        bool IGeometryContainer.IsContain(UIntPtr geom_key)
        {
            for (int i = 0; i < Property.Geom.Length; i++)
            {
                if (Property.Geom[i].Key == geom_key)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Skips bodies already in the list, so calls for several containers sharing bodies add no
        /// duplicates; a null Property adds nothing.
        /// </summary>
        void IGeometryContainer.GetGeometries(ref List<ObjectBase> lstObj)
        {
            if (Property != null)
            {
                foreach (ObjectBase bod in Property.Geom)
                {
                    if (!lstObj.Contains(bod))
                        lstObj.Add(bod);
                }
            }
        }

        /// <summary>
        /// Reports the active layer if any body, the center marker or any marker is on it,
        /// otherwise the hidden layer. Example: two bodies on another layer and one marker on the
        /// active layer give the active layer.
        /// </summary>
        protected override Layer GetLayerImpl()
        {
            bool bHidden = true;
            Layer layer = ((Document3D)Document).LayerManager.ActiveLayer;
            Layer layerHidden = ((Document3D)Document).LayerManager.HiddenLayer;
            foreach (Body body in Property.Geom)
            {
                if (((IVisible)body).Layer == layer)
                {
                    bHidden = false;
                    break;
                }
            }
            if (((IVisible)Property.CenterMarker).Layer == layer)
                bHidden = false;
            foreach (Marker marker in Property.Markers)
            {
                if (((IVisible)marker).Layer == layer)
                    bHidden = false;
            }
            if (bHidden)
                return layerHidden;
            return layer;
        }

        /// <summary>
        /// After the base call, every Geom body is moved to the same layer; markers are not set in
        /// this method.
        /// </summary>
        protected override void SetLayerImpl(Layer layer)
        {
            base.SetLayerImpl(layer);
            foreach (Body body in Property.Geom)
            {
                ((IVisible)body).Layer = layer;
            }
        }

        #region private variable
        private static string g_strGroundName = "Ground";
        #endregion

        /// <summary>
        /// Built fresh on each get, so changing the returned list leaves Geom unchanged; a null
        /// Geom gives an empty list.
        /// </summary>
        [XmlIgnore]
        public override List<Body> Geometry
        {
            get
            {
                List<Body> lst = new List<Body>();
                if (this.Property.Geom != null)
                {
                    foreach (Body body in this.Property.Geom)
                        lst.Add(body);
                }
                return lst;
            }
        }

        bool IHasCenterMarkerForGround.IsZeroPosition
        {
            get { return m_bZeroPosition; }
        }
    }
}
