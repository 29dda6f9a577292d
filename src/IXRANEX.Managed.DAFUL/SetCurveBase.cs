/*
 * Base for curve sets on a body: subclasses supply points through GetPoints, and the class derives
 * closure, the owning connectable, analysis type, dependents and navigator XML from those points
 * and the linked parent body. Every constructor creates the parent link. Connectable falls back
 * from the parent to the parent's owner's owner, and Body and AnalysisType build on Connectable.
 * Static helpers resample a polyline with Akima-style tangents and cubic Hermite segments, each
 * coordinate treated separately against the point index.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXRANEX.Managed;
using IXRANEX.Managed.CAD;
namespace IXRANEX.Managed.DAFUL
{
	[Serializable]
	[XmlInclude(typeof(SetCurveForEdges))]
	[XmlInclude(typeof(SetCurveForImport))]
	public partial class SetCurveBase : SubEntity, IArgument, ICurvesetComponent, ITopologyset, IContactableRigid2D, IContactableRigid, IContactable, IGeometricalComponent, IEntityRelation, IBodyAnalysisType, IHasBody, ITemplateObject, IMultiChangable
	{
		/// <summary>
		/// Created by every constructor, so ParentBody always reads and writes through an existing
		/// link.
		/// </summary>
		private Link<ObjectBase, Update, Destroy, None> m_lnkParentBody;
		private bool m_bBaseGeometry;
		private bool m_bActionGeometry;
		public SetCurveBase()
		{
			this.m_lnkParentBody = new Link<ObjectBase, Update, Destroy, None>(this);
		}
		public SetCurveBase(string strName) : base(strName)
		{
			this.m_lnkParentBody = new Link<ObjectBase, Update, Destroy, None>(this);
		}
		/// <summary>
		/// The base receives the proxy name; the display name is assigned afterwards.
		/// </summary>
		public SetCurveBase(string strName, string strProxyName) : base(strProxyName, null)
		{
			this.m_lnkParentBody = new Link<ObjectBase, Update, Destroy, None>(this);
			this.Name = strName;
		}
		public override void Initialize(Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
		}
		public AttributeCurvesetTypeBase.CurvesetType AttribType
		{
			get
			{
				// Without a "CurvesetType" attribute the type defaults to Index.
				if (base.Attributes.ContainsKey("CurvesetType"))
				{
					return ((base.Attributes["CurvesetType"] as AttributeCurvesetTypeBase).Type);
				}
				return AttributeCurvesetTypeBase.CurvesetType.Index;
			}
		}
		protected override bool GetModelNavigatorInformationImpl(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, bool bHasChild)
		{
			try
			{
				if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
				{
					return false;
				}
				// A child entry for the owning connectable is added only when children are
				// requested and that connectable accepts curve sets.
				if (bHasChild && this.Connectable is ICurvesetCreatable)
				{
					INamed namedEntity = this.Connectable as INamed;
					System.Xml.XmlElement child = xmlDom.CreateElement("EntityInfo");
					(namedEntity as INavigatorItem).GetModelNavigatorInformationBase(xmlDom, child, false);
					xmlEle.AppendChild(child);
				}
				return true;
			}
			catch (Exception ex)
			{
				// Any failure while building the entry is shown in an error message box, and the
				// method reports false.
				System.Windows.Forms.MessageBox.Show(ex.Message, Utility.Resource.GetText("ID_CAPTION_ERROR"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return false;
			}
		}
		[XmlElement(typeof(Linker<ObjectBase>))]
		public ObjectBase ParentBody
		{
			get
			{
				return this.m_lnkParentBody.Object;
			}
			set {
				this.m_lnkParentBody.Object = value;
			}
		}
		public bool IsCloseLoop
		{
			get
			{
				// Each read builds a fresh point list through GetProfilePoint; with the base
				// GetPoints returning null, the list is empty and the result is false.
				bool bCloseLoop = false;
				List<VectorBase> lst = null;
				this.GetProfilePoint(ref bCloseLoop, ref lst);
				return bCloseLoop;
			}
		}
		public virtual VectorBase[] GetPoints()
		{
			return null;
		}
		public virtual VectorBase[] GetPointsAboutOrigin()
		{
			return this.GetPoints();
		}
		public string ReferenceType
		{
			get
			{
				return Properties.Resources.SIG_CURVESET;
			}
		}
		void IXRANEX.Managed.ITemplateObject.ReadTemplate(System.Xml.XmlReader reader)
		{
			this.ReadTemplateImpl(reader);
		}
		void IXRANEX.Managed.ITemplateObject.WriteTemplate(System.Xml.XmlWriter writer)
		{
			this.WriteTemplateImpl(writer);
		}
		bool IXRANEX.Managed.ITemplateObject.IsReadAndWrite()
		{
			return true;
		}
		bool IXRANEX.Managed.ITemplateObject.SkipToUpdateSymmetric()
		{
			return false;
		}
		void IXRANEX.Managed.ITemplateObject.BeforeReadTemplate()
		{
		}
		void IXRANEX.Managed.ITemplateObject.AfterReadTemplate()
		{
		}
		public IConnectable Connectable
		{
			get {
				IConnectable conn = this.ParentBody as IConnectable;
				if (conn != null)
				{
					return conn;
				}
				// Used when the parent is not itself connectable, for example a geometry whose
				// owner is a container owned by the body; the owner's owner is then tried.
				if (this.ParentBody != null && this.ParentBody.Owner != null && this.ParentBody.Owner.Owner != null)
				{
					conn = this.ParentBody.Owner.Owner as IConnectable;
				}
				return conn;
			}
		}
		public bool GetDefaultMaxPenetration(ref double dMaxPenetration, IReferencable reference)
		{
			return false;
		}
		public bool IsBaseGeometry
		{
			get
			{
				return this.m_bBaseGeometry;
			}
			set {
                // SetModified runs only on an actual change, so assigning the current value leaves
                // the document unmodified.
                if (value != m_bBaseGeometry)
                {
                    this.SetModified();
                    this.m_bBaseGeometry = value;
                }
			}
		}
		public bool IsActionGeometry
		{
			get
			{
				return this.m_bActionGeometry;
			}
			set {
                if (value != m_bActionGeometry)
                {
                    this.SetModified();
                    this.m_bActionGeometry = value;
                }
			}
		}

		public bool GetGeometryNavigatorInformation(System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle)
		{
			if (this.Name == null || this.Name.Equals(string.Empty))
			{
				return false;
			}
			// The name attribute is written before the later checks, so an early return can leave
			// it on the element.
			xmlEle.SetAttribute("name", this.FullName.Substring(1));

			if (base.FullName == null || base.FullName.Equals(string.Empty))
			{
				return false;
			}
			xmlEle.SetAttribute("full_name", base.FullName);

			string strType = base.GetType().ToString();
			if (strType == null || strType.Equals(string.Empty))
			{
				return false;
			}
			xmlEle.SetAttribute("type", strType);
            xmlEle.SetAttribute("use_name", "name");
			// The key is written as uppercase hex, e.g. key 255 gives "0xFF".
			string strKey = "0x" + base.Key.ToUInt64().ToString("X");
			if (strKey == null || strKey.Equals(string.Empty))
			{
				return false;
			}
			xmlEle.SetAttribute("key", strKey);
			return true;
		}
		public virtual bool GetPointDirection(ref VectorBase point, ref VectorBase direction, IReferencable reference)
		{
			return false;
		}
		public virtual BodyAnalysisType AnalysisType
		{
			get {
                // Only a SolidBody connectable supplies its own analysis type; any other owner is
                // treated as Rigid.
                SolidBody solidBody = this.Connectable as SolidBody;
                if (solidBody != null)
                {
                    return solidBody.AnalysisType;
                }
                return BodyAnalysisType.Rigid;
			}
		}
		public IBody Body
		{
			get
			{
				return this.Connectable as IBody;
			}
		}
		IEnumerable<ObjectBase> IEntityRelation.GetChildList()
		{
			List<ObjectBase> lstChildren = new List<ObjectBase>();
			// Connectors are reached through markers that listen for this set's destruction;
			// relations from the update event are appended as reported.
			lstChildren.AddRange(GetConnectorList(this.UntypedEventCore.GetInvocationDestroyTargetList()));
			GetRelationInfoEventArgs arg = new GetRelationInfoEventArgs();
			raise_OnUpdate(this, arg);
			lstChildren.AddRange(arg.RelationList);
			return lstChildren;
		}
		List<ObjectBase> GetConnectorList(List<ObjectBase> target)
		{
			List<ObjectBase> connectorList = new List<ObjectBase>();
			foreach (ObjectBase ob in target)
			{
				Marker sm = ob as Marker;
				if (sm != null)
				{
					IConnector con = sm.Container as IConnector;
					if (con != null)
					{
						// A connector is kept only if looking up its name in this document returns
						// that same object, and only once.
						ObjectBase searchOb = this.Document.FindLocal((con as INamed).Name);
						if (searchOb != null && !connectorList.Contains(con as ObjectBase) && searchOb.Equals(con))
						{
							connectorList.Add(con as ObjectBase);
						}
					}
				}
			}
			return connectorList;
		}
		public static List<VectorBase> GetAkimaSpline(double[] position_x, double[] position_y, double[] position_z)
		{
			// Defaults to 20 output samples per input point, e.g. 5 points give 100 samples.
			return GetAkimaSpline(position_x, position_y, position_z, position_x.Length * 20);
		}
		public static List<VectorBase> GetAkimaSpline(VectorBase[] lstVec, int nprintpoints)
		{
			double[] position_x = new double[lstVec.Length];
			double[] position_y = new double[lstVec.Length];
			double[] position_z = new double[lstVec.Length];
			for (int i = 0; i < lstVec.Length; i++)
			{
				position_x[i] = lstVec[i].X;
				position_y[i] = lstVec[i].Y;
				position_z[i] = lstVec[i].Z;
			}
			return GetAkimaSpline(position_x, position_y, position_z, nprintpoints);
		}
		public static List<VectorBase> GetAkimaSpline(double[] position_x, double[] position_y, double[] position_z, int nprintpoints)
		{
			List<VectorBase> lstVec = new List<VectorBase>();
			int num = position_x.Length;
			double[] dydx_x = new double[num];
			double[] dydx_y = new double[num];
			double[] dydx_z = new double[num];
			double[] v = new double[num];
			double xmin = 0.0;
			double xmax = (double)(num - 1);
			// Fewer than three points cannot be fitted, so an empty list is returned.
			if (num < 3)
			{
				return lstVec;
			}
			// The parameter is the point index, so the points are treated as evenly spaced
			// whatever their distances.
			for (int i = 0; i < num; i++)
			{
				v[i] = (double)i;
			}
			SetCurveBase.get_yp_ypp(ref v, ref position_x, ref dydx_x, num);
			SetCurveBase.get_yp_ypp(ref v, ref position_y, ref dydx_y, num);
			SetCurveBase.get_yp_ypp(ref v, ref position_z, ref dydx_z, num);
			// For 5 points and 100 samples the step is 4/99. The last sample has xval 4, so ith
			// becomes 4 and is decremented to 3, evaluating the segment [3,4] at its right end.
			double dydxPos = (xmax - xmin) / (double)(nprintpoints - 1);
			for (int i = 0; i < nprintpoints; i++)
			{
				double xval = xmin + dydxPos * (double)i;
				int ith = (int)xval;
				if (ith == num - 1)
				{
					ith--;
				}
				double[] value = new double[3];
				SetCurveBase.akima_interpolate(ref v, ref position_x, ref dydx_x, xval, 0, ith, ref value[0]);
				SetCurveBase.akima_interpolate(ref v, ref position_y, ref dydx_y, xval, 0, ith, ref value[1]);
				SetCurveBase.akima_interpolate(ref v, ref position_z, ref dydx_z, xval, 0, ith, ref value[2]);
				Vector point = new Vector(value);
				lstVec.Add(point);
			}
			return lstVec;
		}
		/// <summary>
		/// Evaluates the cubic Hermite segment between x[ith] and x[ith+1]: h01 and h11 weight the
		/// left and right values, h00 and h10 the left and right tangents. iord 0 gives the value,
		/// 1 the first derivative, 2 the second, and anything else 0. At xval = x[ith] the weights
		/// are 1, 0, 0, 0, so the value equals y[ith].
		/// </summary>
		private static void akima_interpolate(ref double[] x, ref double[] y, ref double[] yp, double xval, int iord, int ith, ref double value)
		{
			double x2 = x[ith + 1];
			double x3 = x[ith];
			double plconst = x2 - x3;
			double tplinv = 1.0 / plconst;
			double tplinv2 = tplinv * tplinv;
			double tplinv3 = tplinv2 * tplinv;
			double halfrange = plconst * 0.5;
			double onemx = xval - x2;
			double onep = xval - x3;
			double twominu = onemx - halfrange;
			double twopplu = onep + halfrange;
			double h01;
			double h11;
			double h00;
			double h10;
			switch (iord)
			{
			case 0:
				h01 = 2.0 * tplinv3 * twopplu * (onemx * onemx);
				h11 = -2.0 * tplinv3 * (onep * onep) * twominu;
				h00 = tplinv2 * onep * (onemx * onemx);
				h10 = tplinv2 * (onep * onep) * onemx;
				break;
			case 1:
				h01 = 6.0 * tplinv3 * onemx * onep;
				h11 = -h01;
				h00 = tplinv2 * onemx * (3.0 * onep - plconst);
				h10 = tplinv2 * onep * (3.0 * onemx + plconst);
				break;
			case 2:
				h01 = 12.0 * tplinv3 * (onemx + halfrange);
				h11 = -h01;
				h00 = 2.0 * tplinv2 * (3.0 * onemx + plconst);
				h10 = h00 + 2.0 * tplinv;
				break;
			default:
				h01 = 0.0;
				h11 = 0.0;
				h00 = 0.0;
				h10 = 0.0;
				break;
			}
			value = y[ith] * h01 + yp[ith] * h00 + y[ith + 1] * h11 + yp[ith + 1] * h10;
		}
		private static void get_yp_ypp(ref double[] xpnt, ref double[] ypnt, ref double[] yp, int N)
		{
			// The early returns leave yp untouched; with index parameters the spacing is never
			// zero, so GetAkimaSpline never takes them.
			if (xpnt[1] - xpnt[0] == 0.0 || xpnt[2] - xpnt[1] == 0.0 || (xpnt.Length > 3 && xpnt[3] - xpnt[2] == 0.0))
			{
				return;
			}
			// Interior points 2..N-3 use five-point tangents. The first two and last two come from
			// quadratic fits, so with N = 3 both fits cover the same points and give the same
			// value at yp[1].
			for (int i = 2; i < N - 2; i++)
			{
				if (xpnt[i + 2] - xpnt[i + 1] == 0.0)
				{
					return;
				}
				SetCurveBase.get_midpnt_tangent(ref xpnt, ref ypnt, ref yp[i], i - 2);
			}
			SetCurveBase.get_endpnt_tangent(ref xpnt, ref ypnt, ref yp, false, 0);
			SetCurveBase.get_endpnt_tangent(ref xpnt, ref ypnt, ref yp, true, N - 3);
		}
		/// <summary>
		/// Akima tangent at x[nStart+2]: each side's slope is weighted by the slope change on the
		/// opposite side. For y = 0,0,1,2,3 the slopes are 0,1,1,1, the weights are 0 and 1, and
		/// the tangent is 1.
		/// </summary>
		private static void get_midpnt_tangent(ref double[] x, ref double[] y, ref double yp, int nStart)
		{
			// The fallbacks beyond the array end are not reached from get_yp_ypp, since nStart+4
			// is at most N-1 there.
			double xMinusMinus = (nStart < x.Length) ? x[nStart] : 0.0;
			double xMinus = (nStart + 1 < x.Length) ? x[nStart + 1] : 0.0;
			double xCurr = (nStart + 2 < x.Length) ? x[nStart + 2] : 0.0;
			double xPlus = (nStart + 3 < x.Length) ? x[nStart + 3] : 0.0;
			double xPlusPlus = (nStart + 4 < x.Length) ? x[nStart + 4] : 0.0;
			double yMinusMinus = (nStart < y.Length) ? y[nStart] : 0.0;
			double yMinus = (nStart + 1 < y.Length) ? y[nStart + 1] : 0.0;
			double yCurr = (nStart + 2 < y.Length) ? y[nStart + 2] : 0.0;
			double yPlus = (nStart + 3 < y.Length) ? y[nStart + 3] : 0.0;
			double yPlusPlus = (nStart + 4 < y.Length) ? y[nStart + 4] : 0.0;
			double tolerance = 1E-14;
			double yMinMinXSlope = (yMinus - yMinusMinus) / (xMinus - xMinusMinus);
			double yMinXSlope = (yCurr - yMinus) / (xCurr - xMinus);
			double yPlusXSlope = (yPlus - yCurr) / (xPlus - xCurr);
			double yPlusPlusXSlope = (yPlusPlus - yPlus) / (xPlusPlus - xPlus);
			double slopeDiffSum = Math.Abs(yPlusPlusXSlope - yPlusXSlope) + Math.Abs(yMinXSlope - yMinMinXSlope);
			// When both slope changes are near zero, the weighted formula would divide by about
			// zero, so the left slope is used (or 0 if it is tiny): y = 0,0,0,1,2 gives 0.
			if (slopeDiffSum <= tolerance)
			{
				if (Math.Abs(yMinXSlope) <= tolerance)
				{
					yp = 0.0;
				}
				else
				{
					yp = yMinXSlope;
				}
			}
			else
			{
				yp = (Math.Abs(yPlusPlusXSlope - yPlusXSlope) * yMinXSlope + Math.Abs(yMinXSlope - yMinMinXSlope) * yPlusXSlope) / slopeDiffSum;
			}
		}
		/// <summary>
		/// Fits y = alpha·x² + beta·x + c through three consecutive points from their differences,
		/// then takes the tangent 2·alpha·x + beta. For x 0,1,2 and y 0,1,4 this gives alpha 1 and
		/// beta 0, so the tangents are 0 and 2.
		/// </summary>
		private static void get_endpnt_tangent(ref double[] x, ref double[] y, ref double[] yp, bool isLast, int nStart)
		{
			double xMinus = (nStart < x.Length) ? x[nStart] : 0.0;
			double xCurr = (nStart + 1 < x.Length) ? x[nStart + 1] : 0.0;
			double xPlus = (nStart + 2 < x.Length) ? x[nStart + 2] : 0.0;
			double yMinus = (nStart < y.Length) ? y[nStart] : 0.0;
			double yCurr = (nStart + 1 < y.Length) ? y[nStart + 1] : 0.0;
			double yPlus = (nStart + 2 < y.Length) ? y[nStart + 2] : 0.0;
			double[] A = new double[4];
			double[] B = new double[2];
			A[0] = xCurr * xCurr - xMinus * xMinus;
			A[1] = xPlus * xPlus - xCurr * xCurr;
			A[2] = xCurr - xMinus;
			A[3] = xPlus - xCurr;
			B[0] = yCurr - yMinus;
			B[1] = yPlus - yCurr;
			double alpha;
			double beta;
			double determinant = A[0] * A[3] - A[2] * A[1];
			determinant = 1.0 / determinant;
			alpha = (A[3] * B[0] - A[2] * B[1]) * determinant;
			beta = (-A[1] * B[0] + A[0] * B[1]) * determinant;
			// The first call sets the tangents at nStart and nStart+1. The last call, with nStart
			// = N-3, sets the final two.
			if (!isLast)
			{
				yp[nStart] = 2.0 * alpha * xMinus + beta;
				yp[nStart + 1] = 2.0 * alpha * xCurr + beta;
				return;
			}
			yp[nStart + 1] = 2.0 * alpha * xCurr + beta;
			yp[nStart + 2] = 2.0 * alpha * xPlus + beta;
		}
	}
}
