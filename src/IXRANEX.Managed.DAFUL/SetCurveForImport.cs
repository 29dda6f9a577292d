/*
 * Holds an imported curve as an ordered list of points and draws it as a polyline through an Akima
 * spline of those points, or through the raw points when the spline gives nothing back. Each point
 * sits in a Child wrapper owned by the curve. The Points property unwraps that list for XML
 * serialization and for GetPoints, GetPointDirection and GetProfilePoint, and its setter rebuilds
 * the list. The import path and hidden flag mark the object modified only when their value
 * changes. Through IReferencable the curve offers itself for referencing, and
 * PartSetCurveForImport differs only in the reference type it adds.
 */
using System ;
using System.Collections.Generic ;
using System.Drawing ;
using System.Xml.Serialization ;
using IXRANEX.Managed ;
using IXRANEX.Managed.CAD ;
using IXRANEX.Managed.Diagram ;
using IXRANEX.Managed.History ;
using IXRANEX.Managed.Render ;
using IXRANEX.Managed.SafeWinForm ;
using IXRANEX.Managed.Simulation ;
using IXRANEX.Managed.Tool;


namespace IXRANEX.Managed.DAFUL
{
    [Serializable]
    public class SetCurveForImport : SetCurveBase, IDraw, IReferencable
    {
        #region private
        /// <summary>
        /// Point wrappers in curve order; every consumer reads this order as the order of the
        /// curve.
        /// </summary>
        private List<Child<PointBase, ObjectBase.Update>> m_lstPoints;
        private string   m_strImportPath;
        private bool     m_bHide;
        #endregion

        #region public
        /// <summary>
        /// Both constructors start with an empty list, so NumberOfPoints is 0 and Points is an
        /// empty array until points are added or assigned.
        /// </summary>
        public SetCurveForImport()
        {
            m_lstPoints = new List<Child<PointBase, ObjectBase.Update>>();
        }

        public SetCurveForImport(string strName) : base(strName)
        {
            m_lstPoints = new List<Child<PointBase, ObjectBase.Update>>();
        }

        public string ImportPath
        {
            get
            {
                return m_strImportPath;
            }

            set
            {
                // SetModified runs only on a real change, and before the new value is stored.
                if (value != m_strImportPath)
                {
                    SetModified();
                    m_strImportPath = value;
                }
            }
        }

        public int NumberOfPoints
        {
            // Counts wrappers, including any whose Object is null, so it can be larger than
            // Points.Length.
            get { return m_lstPoints.Count; }
        }

        [XmlArray("Points")]
        [XmlArrayItem("Point", typeof(AbstractXmlSerializer<PointBase>))]
        public PointBase[] Points
        {
            get
            {
                if (null==m_lstPoints )
                {
                    throw new Exception("The Point list is null.");
                }
                List<PointBase> lstPoints = new List<PointBase>();
                foreach (Child<PointBase, ObjectBase.Update> child in m_lstPoints)
                {
                    // Children with no object are skipped, so the array holds only live points, in
                    // list order.
                    if (null != child.Object)
                    {
                        lstPoints.Add(child.Object);
                    }
                }
                return lstPoints.ToArray();
            }
            set
            {
                if (null == value)
                {
                    throw new Exception("The Point list is null.");
                }
                // Old wrappers are emptied before the list is replaced; if a null element is
                // found, the exception leaves the list holding only the points before it.
                foreach (Child< PointBase, ObjectBase.Update> child in m_lstPoints)
                {
                    child.Object = null ;
                }
                m_lstPoints = new List<Child<PointBase, ObjectBase.Update>>();
                foreach (PointBase pt in value)
                {
                    if (null == pt)
                    {
                        throw new Exception("point value is null.");
                    }
                    Child<PointBase, ObjectBase.Update> child = new Child<PointBase, ObjectBase.Update>(this);
                    child.Object = pt;
                    m_lstPoints.Add(child);
                }
            }
        }


        public virtual void Draw(Canvas canvas)
        {
            if (IsHide)
            {
                return;
            }
            canvas.LineWeight = 1;
            canvas.TextSize = 1;
            canvas.DisplayTheFront(0.1);
            canvas.Color = System.Drawing.Color.MediumSpringGreen;
            Canvas lineCanvas = canvas.GetSubCanvas("curve_line");
            int nCount = NumberOfPoints;
            double[] dX = new double[nCount];
            double[] dY = new double[nCount];
            double[] dZ = new double[nCount];
            for (int i = 0; i < Points.Length; i++)
            {
                dX[i] = Points[i].X;
                dY[i] = Points[i].Y;
                dZ[i] = Points[i].Z;
            }
            // Coordinates go to the spline as three parallel arrays; if it returns null or an
            // empty list, the raw points are used as vertices, e.g. three points give two straight
            // segments.
            List<VectorBase> listCpsPoints3d = SetCurveBase.GetAkimaSpline(dX, dY , dZ);

            if(null==listCpsPoints3d ||0==listCpsPoints3d.Count)
            {
                if (null == listCpsPoints3d)
                {
                    listCpsPoints3d = new List<VectorBase>();
                }
                for (int i = 0; i < Points.Length; i++)
                {
                    listCpsPoints3d.Add(new Vector(dX[i],dY[i],dZ[i]));
                }
            }
            // The sub-canvas is disposed in finally, so it is released even when DrawLine throws.
            try
            {
                VectorBase last = null;
                {
                        // Consecutive vertices are joined, so n vertices draw n-1 segments and a
                        // single vertex draws none.
                        foreach (VectorBase v in listCpsPoints3d)
                        {
                            if (null == last)
                            {
                                last = v;
                            }
                            else
                            {
                                lineCanvas.DrawLine(last, v);
                                last = v;
                            }
                        }
                }
            }
            finally
            {
                lineCanvas.Dispose();
                lineCanvas = null;
            }

            IconInfo icon = new IconInfo();
            icon.Type = this.GetType().ToString();
            icon.Transforms = new TMatrix[] { new TMatrix() };
            // The icon key is the native key as "0x" plus upper-case hex, e.g. a key of 255
            // becomes "0xFF".
            icon.Key = "0x" + Key.ToUInt64().ToString("X");
            canvas.DrawIcon(icon);
        }

        private  bool  IsHide 
        {
            get
            {
                return m_bHide;
            }
            set
            {
                if (value != m_bHide)
                {
                    SetModified();
                    m_bHide = value;
                }
            }
        }

        /// <summary>
        /// Serialized form of the private IsHide flag; the setter reads and writes through IsHide.
        /// </summary>
        [XmlElement("IsHide")]
        public  bool Hide
        {
            get
            {
                return IsHide;
            }
            set
            {
                SetModified();
                IsHide = value;
            }
        }

        public void AddPoint(PointBase pt)
        {
            // Appends to the end of the curve without touching existing points, unlike the Points
            // setter, which replaces them all.
            m_lstPoints.Add(new Child<PointBase, ObjectBase.Update>(this, pt));
        }

        public override VectorBase[] GetPoints()
        {
            List<VectorBase> list = new List<VectorBase>();
            foreach(PointBase pt in Points)
            {
                list.Add(pt.Value);
            }
            return list.ToArray();
        }

        public override bool GetPointDirection(ref VectorBase point, ref VectorBase direction,IReferencable reference)
        {
            // At least two points are needed; with fewer, false is returned and both ref arguments
            // are left unchanged.
            if (2 > Points.Length)
            {
                return false;
            }
            point = new Vector(Points[0].Value);
            // Direction runs from the second point toward the first, e.g. first (0,0,0) and second
            // (2,0,0) give (-1,0,0) after normalizing.
            direction = new Vector(Points[0].Value - Points[1].Value);
            direction.MakeUnitVector();
            return true;
        }

        public override int GetProfilePoint(ref bool bCloseLoop, ref List<VectorBase> lst)
        {
            lst = new List<VectorBase>();
            lst.AddRange(GetPoints());
            int count = lst.Count;
            // The profile counts as closed only with more than one point and a first point equal
            // by == to the last; a single point is never closed.
            bCloseLoop = ( (count>1) && (lst[0] == lst[count - 1]) ) ;
            return count;
        }

        #endregion public
        #region IReferencable 메서드
        /// <summary>
        /// Instantiate the reference. Different from 3D object, the reference has to
        /// know the current canvas to be visible in current active canvas.
        /// </summary>
        /// <param name="canvas"></param>
        void IReferencable.Instantiate(Reference reference, Canvas canvas)
        {
            // Delegates to the shared helper with this curve as the referenced object.
            IReferencableImpl.Instantiate(this, reference, canvas);
        }
        /// <summary>
        /// 어떤 Reference 오브젝트를 가리킬 지 선정하는 작업을 수행한다.
        /// 일치해고자 하는 Reference List 를 lstRef 가 갖고 있다.
        /// </summary>
        /// <param name="lstRef"></param>
        void IReferencable.MakeReference(LinkedList<Reference> lstRef)
        {
            MakeReferenceImpl(lstRef);
        }
        /// <summary>
        /// Tell the host controller wehter this object supports reference.
        /// </summary>
        bool IReferencable.Referencable
        {
            get { return true; }
        }
        /// <summary>
        /// Tell the host controller whether this oject can be viewed on the drawing.
        /// It depends on the canvas type.
        /// </summary>
        bool IReferencable.Visible
        {
            get { return true; }
        }
        /// <summary>
        /// Make reference named ReferenceSetCurve
        /// </summary>
        /// <param name="lstRef">A list of instance of Reference class. </param>
        protected virtual void MakeReferenceImpl(LinkedList<Reference> lstRef)
        {
            // Adds exactly one reference; subclasses override this to add a different reference
            // type.
            lstRef.AddLast(new ReferenceSetCurve(this));
        }
        #endregion
    }

    /// <summary>
    /// Same curve, but it adds a ReferencePartSetCurve instead of a ReferenceSetCurve.
    /// </summary>
    [Serializable]
    public class PartSetCurveForImport : SetCurveForImport
    {
        public PartSetCurveForImport():base()
        {

        }
        public PartSetCurveForImport(string strName) : base(strName)
        { 

        }
        protected override void MakeReferenceImpl(LinkedList<Reference> lstRef)
        {
            lstRef.AddLast(new ReferencePartSetCurve(this));
        }
    }

}
