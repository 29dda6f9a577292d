/*
 * Facetting settings: seven Variable values, each in a Child slot owned by this container, plus
 * eleven use flags. Every constructor builds the slots, then Initialize sets each value to the
 * constant "0.0"; the overloads then replace some values and flags. LinkRequestUpdate freezes a
 * destroyed Variable into a constant. Copy duplicates values by expression text, and GetXml writes
 * values and flags into one MESH_ATTR element string.
 */
using System;
using System.Globalization;
using System.Xml;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Facetting settings of a geometry (grid lines, facet size, tolerances and their use flags).
	/// GetXml gives the setting XML that CAD.Body.SetGeometryRepresentation takes.
	/// </summary>
	[Serializable]
	public abstract class AttributeFacetRefinementBase : AttributeBase
	{
		private Child<Variable, LinkContainer.Update> m_childMaxGridLine;
		private Child<Variable, LinkContainer.Update> m_childMaxFacetSize;
		private Child<Variable, LinkContainer.Update> m_childAngularTolerance;
		private Child<Variable, LinkContainer.Update> m_childFacetAspectRatio;
		private Child<Variable, LinkContainer.Update> m_childMinUGridLine;
		private Child<Variable, LinkContainer.Update> m_childMinVGridLine;
		private Child<Variable, LinkContainer.Update> m_childSurfaceTolerance;

		/// <summary>
		/// All flags start false. The constructors set at most six of them; the minimum U/V,
		/// surface tolerance, face option and default-values flags change only through their
		/// properties or Copy.
		/// </summary>
		private bool m_bUseMaximumGridLine;
		private bool m_bUseMaximumFacetSize;
		private bool m_bUseSurfaceAngularTolerance;
		private bool m_bUseFacetAspectRatio;
		private bool m_bUseGRID_TO_EDGES;
		private bool m_bUseApprox_eval;
		private bool m_bUseMinimumUGridLine;
		private bool m_bUseMinimumVGridLine;
		private bool m_bUseSurfaceTolerance;
		private bool m_bUseFaceOption;
		private bool m_bUseDefaultValues;

		public AttributeFacetRefinementBase()
		{
			// The slots must exist before Initialize, because the property setters write into
			// them.
			m_childMaxGridLine = new Child<Variable, LinkContainer.Update>(this);
			m_childMaxFacetSize = new Child<Variable, LinkContainer.Update>(this);
			m_childAngularTolerance = new Child<Variable, LinkContainer.Update>(this);
			m_childFacetAspectRatio = new Child<Variable, LinkContainer.Update>(this);
			m_childMinUGridLine = new Child<Variable, LinkContainer.Update>(this);
			m_childMinVGridLine = new Child<Variable, LinkContainer.Update>(this);
			m_childSurfaceTolerance = new Child<Variable, LinkContainer.Update>(this);

			// Initialize is virtual, so a subclass override runs here, before that subclass's own
			// constructor body.
			Initialize();
		}

		public AttributeFacetRefinementBase(Variable varMaxFacetSize, Variable varAngularTolerance, Variable varFacetAspectRatio,
			bool bUseMaximumFacetSize, bool bUseSurfaceAngularTolerance, bool bUseFacetAspectRatio,
			bool bDoNotUseGRID_TO_EDGES, bool bDoNotUseApprox_eval)
			: this()
		{
			// These values replace the zeros from Initialize through the setters, while the flags
			// go straight into fields, so SetModified is not called.
			this.MaximumFacetSize = varMaxFacetSize;
			this.SurfaceAngularTolerance = varAngularTolerance;
			this.FacetAspectRatio = varFacetAspectRatio;
			m_bUseMaximumFacetSize = bUseMaximumFacetSize;
			m_bUseSurfaceAngularTolerance = bUseSurfaceAngularTolerance;
			m_bUseFacetAspectRatio = bUseFacetAspectRatio;
			// The parameters are negated. For example, passing false for bDoNotUseGRID_TO_EDGES
			// and true for bDoNotUseApprox_eval leaves GRID_TO_EDGES on and APPROX_EVAL off.
			m_bUseGRID_TO_EDGES = !bDoNotUseGRID_TO_EDGES;
			m_bUseApprox_eval = !bDoNotUseApprox_eval;
		}

		public AttributeFacetRefinementBase(Variable varMaxGridLine, Variable varMaxFacetSize, Variable varAngularTolerance, Variable varFacetAspectRatio,
			bool bUseMaximumGridLine, bool bUseMaximumFacetSize, bool bUseSurfaceAngularTolerance, bool bUseFacetAspectRatio,
			bool bDoNotUseGRID_TO_EDGES, bool bDoNotUseApprox_eval)
			: this(varMaxFacetSize, varAngularTolerance, varFacetAspectRatio, bUseMaximumFacetSize, bUseSurfaceAngularTolerance,
				bUseFacetAspectRatio, bDoNotUseGRID_TO_EDGES, bDoNotUseApprox_eval)
		{
			// This overload reuses the eight-argument constructor and adds only the grid-line
			// value and its flag.
			this.MaximumGridLine = varMaxGridLine;
			m_bUseMaximumGridLine = bUseMaximumGridLine;
		}

		/// <summary>
		/// Creates every Variable (subclasses then set their default texts).
		/// </summary>
		public virtual void Initialize()
		{
			// Each call puts new constant Variables into all seven slots, replacing whatever was
			// there, so a reset drops any expressions.
			this.MaximumGridLine = new Variable("0.0");
			this.MaximumFacetSize = new Variable("0.0");
			this.SurfaceAngularTolerance = new Variable("0.0");
			this.FacetAspectRatio = new Variable("0.0");
			this.MinimumUGridLine = new Variable("0.0");
			this.MinimumVGridLine = new Variable("0.0");
			this.SurfaceTolerance = new Variable("0.0");
		}

		public virtual void SetDefaultValue(ObjectBase objContainer)
		{
			// objContainer is ignored here; the base default is simply all zeros.
			Initialize();
		}

		public virtual bool DrawGlobalBody
		{
			get { return false; }
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			// a referenced Variable was removed: keep its value as a constant
			if (arg is DestroyEventArgs && objNotifier is Variable)
			{
				Variable var = (Variable)objNotifier;
				// The constant is built from the evaluated Value, not the expression text. For
				// example, a Variable "a*2" with a = 3 becomes the constant 6.
				Variable constant = new Variable(var.Value);
				// Slots are matched by reference against the destroyed instance.
				if (var == this.MaximumGridLine) this.MaximumGridLine = constant;
				else if (var == this.MaximumFacetSize) this.MaximumFacetSize = constant;
				else if (var == this.SurfaceAngularTolerance) this.SurfaceAngularTolerance = constant;
				else if (var == this.FacetAspectRatio) this.FacetAspectRatio = constant;
				else if (var == this.MinimumUGridLine) this.MinimumUGridLine = constant;
				else if (var == this.MinimumVGridLine) this.MinimumVGridLine = constant;
				else if (var == this.SurfaceTolerance) this.SurfaceTolerance = constant;
				// Destroy notices from a Variable stop here; every other notice goes on to the
				// base.
				return;
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}

		/// <summary>
		/// Copies the settings of src into dst; dst is created (of the type of src) when null.
		/// </summary>
		public static void Copy(AttributeFacetRefinementBase src, ref AttributeFacetRefinementBase dst)
		{
			if (dst == null)
			{
				// The runtime type of src needs a public parameterless constructor. That
				// constructor runs Initialize, and its values are overwritten below.
				dst = (AttributeFacetRefinementBase)Activator.CreateInstance(src.GetType());
			}
			// Copying by expression string gives dst its own Variables with the same text, not
			// shared instances.
			dst.MaximumGridLine = new Variable(src.MaximumGridLine.String);
			dst.MaximumFacetSize = new Variable(src.MaximumFacetSize.String);
			dst.SurfaceAngularTolerance = new Variable(src.SurfaceAngularTolerance.String);
			dst.FacetAspectRatio = new Variable(src.FacetAspectRatio.String);
			dst.MinimumUGridLine = new Variable(src.MinimumUGridLine.String);
			dst.MinimumVGridLine = new Variable(src.MinimumVGridLine.String);
			dst.SurfaceTolerance = new Variable(src.SurfaceTolerance.String);

			// The flags go directly into dst's fields, so dst is not marked modified by these
			// copies.
			dst.m_bUseMaximumGridLine = src.m_bUseMaximumGridLine;
			dst.m_bUseMaximumFacetSize = src.m_bUseMaximumFacetSize;
			dst.m_bUseSurfaceAngularTolerance = src.m_bUseSurfaceAngularTolerance;
			dst.m_bUseFacetAspectRatio = src.m_bUseFacetAspectRatio;
			dst.m_bUseGRID_TO_EDGES = src.m_bUseGRID_TO_EDGES;
			dst.m_bUseApprox_eval = src.m_bUseApprox_eval;
			dst.m_bUseMinimumUGridLine = src.m_bUseMinimumUGridLine;
			dst.m_bUseMinimumVGridLine = src.m_bUseMinimumVGridLine;
			dst.m_bUseSurfaceTolerance = src.m_bUseSurfaceTolerance;
			dst.m_bUseFaceOption = src.m_bUseFaceOption;
			dst.m_bUseDefaultValues = src.m_bUseDefaultValues;
		}

		/// <summary>
		/// Setting XML: &lt;MESH_ATTR use_face_option=".." use_default=".."&gt; with one element per value
		/// (attribute use, text = value, invariant culture) and the flags GRID_TO_EDGES and APPROX_EVAL.
		/// </summary>
		public static string GetXml(AttributeFacetRefinementBase attr)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("MESH_ATTR");
			doc.AppendChild(root);
			// bool.ToString gives "True" or "False", so a fresh instance yields
			// use_face_option="False".
			root.SetAttribute("use_face_option", attr.UseFaceOption.ToString());
			root.SetAttribute("use_default", attr.UseDefaultValues.ToString());

			AppendValue(root, "MAX_GRID_LINE", attr.MaximumGridLine, attr.UseMaximumGridLine);
			AppendValue(root, "MAX_FACET_SIZE", attr.MaximumFacetSize, attr.UseMaximumFacetSize);
			AppendValue(root, "SURF_ANG_TOL", attr.SurfaceAngularTolerance, attr.UseSurfaceAngularTolerance);
			AppendValue(root, "FACET_ASPECT_RATIO", attr.FacetAspectRatio, attr.UseFacetAspectRatio);
			AppendValue(root, "MIN_U_GRID_LINE", attr.MinimumUGridLine, attr.UseMinimumUGridLine);
			AppendValue(root, "MIN_V_GRID_LINE", attr.MinimumVGridLine, attr.UseMinimumVGridLine);
			AppendValue(root, "SURF_TOL", attr.SurfaceTolerance, attr.UseSurfaceTolerance);
			// The two flag-only elements get a use attribute and no text.
			AppendValue(root, "GRID_TO_EDGES", null, attr.UseGRID_TO_EDGES);
			AppendValue(root, "APPROX_EVAL", null, attr.UseApprox_eval);
			return doc.OuterXml;
		}

		private static void AppendValue(XmlElement root, string strName, Variable var, bool bUse)
		{
			XmlElement ele = root.OwnerDocument.CreateElement(strName);
			ele.SetAttribute("use", bUse.ToString());
			if (var != null)
			{
				// The "R" format with invariant culture round-trips the double and always uses "."
				// as the separator. For example, 2.5 becomes "2.5" in any locale, and the initial
				// 0.0 becomes "0".
				ele.InnerText = var.Value.ToString("R", CultureInfo.InvariantCulture);
			}
			root.AppendChild(ele);
		}

		#region Properties

		/// <summary>
		/// The value setters only replace the slot; unlike the flag setters below, they do not call
		/// SetModified.
		/// </summary>
		public Variable MaximumGridLine
		{
			get { return m_childMaxGridLine.Object; }
			set { m_childMaxGridLine.Object = value; }
		}

		public Variable MaximumFacetSize
		{
			get { return m_childMaxFacetSize.Object; }
			set { m_childMaxFacetSize.Object = value; }
		}

		public Variable SurfaceAngularTolerance
		{
			get { return m_childAngularTolerance.Object; }
			set { m_childAngularTolerance.Object = value; }
		}

		public Variable FacetAspectRatio
		{
			get { return m_childFacetAspectRatio.Object; }
			set { m_childFacetAspectRatio.Object = value; }
		}

		public Variable MinimumUGridLine
		{
			get { return m_childMinUGridLine.Object; }
			set { m_childMinUGridLine.Object = value; }
		}

		public Variable MinimumVGridLine
		{
			get { return m_childMinVGridLine.Object; }
			set { m_childMinVGridLine.Object = value; }
		}

		public Variable SurfaceTolerance
		{
			get { return m_childSurfaceTolerance.Object; }
			set { m_childSurfaceTolerance.Object = value; }
		}

		/// <summary>
		/// Each flag setter calls SetModified on every assignment, even when the value is
		/// unchanged.
		/// </summary>
		public bool UseMaximumGridLine
		{
			get { return m_bUseMaximumGridLine; }
			set { m_bUseMaximumGridLine = value; SetModified(); }
		}

		public bool UseMaximumFacetSize
		{
			get { return m_bUseMaximumFacetSize; }
			set { m_bUseMaximumFacetSize = value; SetModified(); }
		}

		public bool UseSurfaceAngularTolerance
		{
			get { return m_bUseSurfaceAngularTolerance; }
			set { m_bUseSurfaceAngularTolerance = value; SetModified(); }
		}

		public bool UseFacetAspectRatio
		{
			get { return m_bUseFacetAspectRatio; }
			set { m_bUseFacetAspectRatio = value; SetModified(); }
		}

		public bool UseGRID_TO_EDGES
		{
			get { return m_bUseGRID_TO_EDGES; }
			set { m_bUseGRID_TO_EDGES = value; SetModified(); }
		}

		public bool UseApprox_eval
		{
			get { return m_bUseApprox_eval; }
			set { m_bUseApprox_eval = value; SetModified(); }
		}

		public bool UseMinimumUGridLine
		{
			get { return m_bUseMinimumUGridLine; }
			set { m_bUseMinimumUGridLine = value; SetModified(); }
		}

		public bool UseMinimumVGridLine
		{
			get { return m_bUseMinimumVGridLine; }
			set { m_bUseMinimumVGridLine = value; SetModified(); }
		}

		public bool UseSurfaceTolerance
		{
			get { return m_bUseSurfaceTolerance; }
			set { m_bUseSurfaceTolerance = value; SetModified(); }
		}

		public bool UseFaceOption
		{
			get { return m_bUseFaceOption; }
			set { m_bUseFaceOption = value; SetModified(); }
		}

		public bool UseDefaultValues
		{
			get { return m_bUseDefaultValues; }
			set { m_bUseDefaultValues = value; SetModified(); }
		}

		#endregion
	}
}
