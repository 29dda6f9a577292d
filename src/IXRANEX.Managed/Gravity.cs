using System;
using System.Xml;
using IXRANEX.Managed.Render;

namespace IXRANEX.Managed
{
	/// <summary>Gravity vector of an analysis document, drawn as an icon at the origin; it cannot be deleted.</summary>
	[Serializable]
	public class Gravity : SubEntity, IDrawIcon
	{
		private double[] m_arVector;
		private bool m_bHide;
		[NonSerialized]
		private Canvas m_canvas;

		public Gravity(Vector vector)
			: base("Gravity")
		{
			m_arVector = vector.GetArray();
		}

		/// <summary>Gravity vector (a copy; assign to change it).</summary>
		public VectorBase Vector
		{
			get { return new IXRANEX.Managed.Vector(m_arVector); }
			set
			{
				m_arVector = value.GetArray();
				SetModified();
				raise_OnUpdate(this, new LinkEventArgs(NotifyReason.PropertyUpdated));
				ReDraw();
			}
		}

		public bool Hide
		{
			get { return m_bHide; }
			set
			{
				if (m_bHide != value)
				{
					m_bHide = value;
					SetModified();
				}
				ReDraw();
			}
		}

		/// <summary>Icon frame: at the origin, Z axis along the gravity vector.</summary>
		private TMatrix IconTransformation
		{
			get
			{
				Vector z = new IXRANEX.Managed.Vector(m_arVector);
				TMatrix mat = new TMatrix();
				if (z.X == 0.0 && z.Y == 0.0 && z.Z == 0.0)
				{
					return mat;
				}
				z.MakeUnitVector();
				// any axis not parallel to z gives x = a × z, y = z × x
				Vector a = Math.Abs(z.X) < 0.9 ? new IXRANEX.Managed.Vector(1, 0, 0) : new IXRANEX.Managed.Vector(0, 1, 0);
				Vector x = new IXRANEX.Managed.Vector(a.Y * z.Z - a.Z * z.Y, a.Z * z.X - a.X * z.Z, a.X * z.Y - a.Y * z.X);
				x.MakeUnitVector();
				Vector y = new IXRANEX.Managed.Vector(z.Y * x.Z - z.Z * x.Y, z.Z * x.X - z.X * x.Z, z.X * x.Y - z.Y * x.X);
				for (int i = 0; i < 3; i++)
				{
					mat[i, 0] = x[(uint)i];
					mat[i, 1] = y[(uint)i];
					mat[i, 2] = z[(uint)i];
				}
				return mat;
			}
		}

		/// <summary>Redraws the icon on the document's canvas (nothing while hidden).</summary>
		public void ReDraw()
		{
			try
			{
				Document3D doc = this.Document as Document3D;
				if (doc == null)
				{
					return;
				}
				if (m_canvas == null)
				{
					m_canvas = doc.CreateCanvas();
				}
				else
				{
					m_canvas.Clear();
				}
				if (m_bHide)
				{
					return;
				}
				IconInfo iinfo = new IconInfo();
				iinfo.Type = this.GetType().ToString();
				iinfo.Transforms = new TMatrix[] { this.IconTransformation };
				iinfo.Key = "0x" + this.Key.ToUInt64().ToString("X");
				m_canvas.DrawIcon(iinfo);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.ToString());
			}
		}

		void IDrawIcon.ReDrawForHistory()
		{
			this.ReDraw();
		}

		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestDestroy(objNotifier, arg);
			if (m_canvas != null)
			{
				m_canvas.Dispose();
				m_canvas = null;
			}
		}

		protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
			{
				return false;
			}
			// gravity cannot be deleted from the navigator
			xmlEle.SetAttribute("not_delete", "0x0");
			return true;
		}
	}
}
