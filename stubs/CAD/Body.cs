// Stand-in for the CAD kernel (outside program): a kernel solid body — here a box with 6 faces and 12 edges.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IMaterial = IXRANEX.Managed.Material.IMaterial;

namespace IXRANEX.Managed.CAD
{
	/// <summary>
	/// Box [0,sx]×[0,sy]×[0,sz] placed by a rigid transform. Computes mass properties, bounding boxes and
	/// topology queries from that geometry; changes notify the body's listeners through the Kernel session.
	/// </summary>
	[Serializable]
	public class Body : ObjectBase, IAttributeContainer, IVisible, ITransformable, IReferencable, IXmlSerializable
	{
		#region Nested types

		/// <summary>Mass properties could not be computed (mass not finite or negative).</summary>
		[Serializable]
		public class CalculateMassPropertyExeption : Exception
		{
			public CalculateMassPropertyExeption(string strMessage)
				: base(strMessage)
			{
			}
		}

		/// <summary>A re-imported builder for the bodies of the same name attribute.</summary>
		[Serializable]
		public class ReplaceCADInfo
		{
			private BuilderImport m_builder;

			public ReplaceCADInfo(BuilderImport builder)
			{
				m_builder = builder;
			}

			public BuilderImport Builder
			{
				get { return m_builder; }
			}

			public string NameAttribute
			{
				get { return m_builder.NameAttribute; }
			}
		}

		#endregion

		#region Members

		private double[] m_arSize = new double[3];
		private TMatrix m_matPlacement = new TMatrix();
		private Face[] m_arFace = new Face[0];
		private Edge[] m_arEdge = new Edge[0];
		private BuilderChain m_builder;
		private string m_strNameAttribute;
		private Link<IMaterial, LinkContainer.Update, LinkContainer.None, LinkContainer.None> m_lnkMaterial;
		private Child<AttributeCollection, LinkContainer.Update> m_attributes;
		private Layer m_layer;

		#endregion

		public Body()
		{
			m_lnkMaterial = new Link<IMaterial, LinkContainer.Update, LinkContainer.None, LinkContainer.None>(this);
			m_attributes = new Child<AttributeCollection, LinkContainer.Update>(this, new AttributeCollection());
		}

		public Body(BuilderImport builder)
			: this()
		{
			m_builder = new BuilderChain(this, builder);
			m_strNameAttribute = builder.NameAttribute;
			SetGeometry(builder);
		}

		#region Properties

		public string NameAttribute
		{
			get { return m_strNameAttribute; }
			set { m_strNameAttribute = value; }
		}

		public override AttributeCollection Attributes
		{
			get { return m_attributes.Object; }
		}

		public BuilderChain Builder
		{
			get { return m_builder; }
		}

		/// <summary>Material of the body; a new one changes the mass, which the body's holders are told.</summary>
		public IMaterial Material
		{
			get { return m_lnkMaterial.Object; }
			set
			{
				if (m_lnkMaterial.Object == value)
				{
					return;
				}
				m_lnkMaterial.Object = value;
				Kernel.Notify(this, NotifyReason.PropertyUpdated);
				Kernel.Notify(this, NotifyReason.RecalcMassProp);
			}
		}

		/// <summary>A box with a zero size is degenerate.</summary>
		public bool Invalid
		{
			get { return m_arSize[0] <= 0.0 || m_arSize[1] <= 0.0 || m_arSize[2] <= 0.0; }
		}

		/// <summary>A degenerate body has no mass properties.</summary>
		public bool SkipCalcMassProp
		{
			get { return Invalid; }
		}

		public Face[] Faces
		{
			get { return m_arFace; }
		}

		public Edge[] Edges
		{
			get { return m_arEdge; }
		}

		#endregion

		#region Topology

		public List<Face> GetFaces(List<int> lstColor)
		{
			return new List<Face>(Array.FindAll(m_arFace, f => lstColor.Contains(f.Color)));
		}

		public List<Edge> GetEdges(List<int> lstColor)
		{
			return new List<Edge>(Array.FindAll(m_arEdge, e => lstColor.Contains(e.Color)));
		}

		/// <summary>Gives every face without a colour a new colour id of its own, so each face can be picked by colour.</summary>
		public void PrepareFacesWithColor()
		{
			int nNext = 0;
			foreach (Face face in m_arFace)
			{
				nNext = Math.Max(nNext, face.Color);
			}
			foreach (Face face in m_arFace)
			{
				if (face.Color == 0)
				{
					face.Color = ++nNext;
				}
			}
		}

		/// <summary>Corners of face i (-X +X -Y +Y -Z +Z), counter-clockwise seen from outside.</summary>
		internal VectorBase[] GetFaceCorners(int nFace)
		{
			int a = nFace / 2, u = (a + 1) % 3, v = (a + 2) % 3;
			int[][] arUV = (nFace % 2 == 1)
				? new int[][] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 0, 1 } }
				: new int[][] { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 1, 1 }, new[] { 1, 0 } };
			VectorBase[] arCorner = new VectorBase[4];
			for (int i = 0; i < 4; i++)
			{
				double[] p = new double[3];
				p[a] = (nFace % 2) * m_arSize[a];
				p[u] = arUV[i][0] * m_arSize[u];
				p[v] = arUV[i][1] * m_arSize[v];
				arCorner[i] = CadMath.Point(m_matPlacement, new Vector(p));
			}
			return arCorner;
		}

		/// <summary>Start and end of edge i: axis a = i/4 (X, Y, Z); bit 0 of i puts it on the far side along axis (a+1)%3, bit 1 along (a+2)%3.</summary>
		internal VectorBase[] GetEdgeEnds(int nEdge)
		{
			int a = nEdge / 4, u = (a + 1) % 3, v = (a + 2) % 3;
			double[] start = new double[3];
			start[u] = (nEdge & 1) * m_arSize[u];
			start[v] = ((nEdge >> 1) & 1) * m_arSize[v];
			double[] end = (double[])start.Clone();
			end[a] = m_arSize[a];
			return new VectorBase[] { CadMath.Point(m_matPlacement, new Vector(start)), CadMath.Point(m_matPlacement, new Vector(end)) };
		}

		#endregion

		#region Geometry

		public void GetCADGeomNameAttribute(string strPrefix, ref List<string> lstName)
		{
			if (!string.IsNullOrEmpty(m_strNameAttribute))
			{
				lstName.Add(strPrefix + m_strNameAttribute);
			}
		}

		/// <summary>Takes the geometry of the re-imported builder that has this body's name attribute.</summary>
		public void ReplaceCAD(List<ReplaceCADInfo> lstInfo)
		{
			if (string.IsNullOrEmpty(m_strNameAttribute) || lstInfo == null)
			{
				return;
			}
			ReplaceCADInfo info = lstInfo.Find(i => i.NameAttribute == m_strNameAttribute);
			if (info == null)
			{
				return;
			}
			m_builder.ReplaceImport(info.Builder);
			SetGeometry(info.Builder);
			Kernel.Notify(this, NotifyReason.TRANSLATED);
			Kernel.Notify(this, NotifyReason.PropertyUpdated);
			Kernel.Notify(this, NotifyReason.RecalcMassProp);
		}

		/// <summary>Facet settings (display and mesh XML); a box's facets do not depend on them. bUpdate rebuilds the facets now.</summary>
		public void SetGeometryRepresentation(string strDisplayXml, string strMeshXml, bool bUpdate)
		{
			if (bUpdate)
			{
				UpdateBody(true);
			}
		}

		/// <summary>Rebuilds the facets; bNotify tells the listeners (UpdateFacet).</summary>
		public void UpdateBody(bool bNotify)
		{
			if (bNotify)
			{
				Kernel.Notify(this, NotifyReason.UpdateFacet);
			}
		}

		/// <summary>Extents of the body in the given frame (frame = placement of that frame).</summary>
		public void GetBoundingBox(TMatrix frame, ref Vector min, ref Vector max)
		{
			TMatrix toFrame = CadMath.InverseRigid(frame ?? new TMatrix());
			double[] arMin = { double.MaxValue, double.MaxValue, double.MaxValue };
			double[] arMax = { double.MinValue, double.MinValue, double.MinValue };
			for (int c = 0; c < 8; c++)
			{
				Vector local = new Vector((c & 1) * m_arSize[0], ((c >> 1) & 1) * m_arSize[1], ((c >> 2) & 1) * m_arSize[2]);
				double[] p = CadMath.Point(toFrame, CadMath.Point(m_matPlacement, local)).GetArray();
				for (int i = 0; i < 3; i++)
				{
					arMin[i] = Math.Min(arMin[i], p[i]);
					arMax[i] = Math.Max(arMax[i], p[i]);
				}
			}
			min = new Vector(arMin);
			max = new Vector(arMax);
		}

		/// <summary>Centre of the body and its local Z axis.</summary>
		public bool GetPointAndDirection(ref VectorBase point, ref VectorBase direction)
		{
			point = CadMath.Point(m_matPlacement, new Vector(m_arSize) * 0.5);
			direction = new Vector(m_matPlacement.Orientation.ZVector);
			return !Invalid;
		}

		private void SetGeometry(BuilderImport builder)
		{
			m_arSize = (double[])builder.Size.Clone();
			m_matPlacement = new TMatrix(new OMatrix(), new Vector(builder.Position));
			SetTopology(builder.FaceColors, builder.EdgeColors);
		}

		/// <summary>Makes the faces and edges once; later calls only recolour them (keys stay).</summary>
		private void SetTopology(int[] arFaceColor, int[] arEdgeColor)
		{
			if (m_arFace.Length == 0)
			{
				m_arFace = new Face[6];
				for (int i = 0; i < 6; i++)
				{
					m_arFace[i] = new Face(this, i, arFaceColor[i]);
				}
				m_arEdge = new Edge[12];
				for (int i = 0; i < 12; i++)
				{
					m_arEdge[i] = new Edge(this, i, arEdgeColor[i]);
				}
				return;
			}
			for (int i = 0; i < 6; i++)
			{
				m_arFace[i].Color = arFaceColor[i];
			}
			for (int i = 0; i < 12; i++)
			{
				m_arEdge[i].Color = arEdgeColor[i];
			}
		}

		#endregion

		#region Mass properties

		/// <summary>Mass properties with the density of the body's material (1 without material).</summary>
		public void CalculateMassProperty(ref double dMass, ref double dVolume, ref TMatrix center, ref double[] arInertia, ref bool bClockwise)
		{
			double dDensity = (Material != null) ? Material.DensityValue : 1.0;
			CalculateMassProperty(ref dMass, ref dVolume, ref center, ref arInertia, ref bClockwise, dDensity);
		}

		/// <summary>
		/// Volume, mass, centre of mass (a translation) and inertia tensor about the centre of mass in global axes,
		/// [xx,yy,zz,xy,zx,yz] (tensor elements: products are -∫xy dm). bClockwise: the placement is left-handed.
		/// </summary>
		public void CalculateMassProperty(ref double dMass, ref double dVolume, ref TMatrix center, ref double[] arInertia, ref bool bClockwise, double dDensity)
		{
			double sx = m_arSize[0], sy = m_arSize[1], sz = m_arSize[2];
			double dV = sx * sy * sz;
			double m = dDensity * dV;
			if (double.IsNaN(m) || double.IsInfinity(m) || m < 0.0)
			{
				throw new CalculateMassPropertyExeption(string.Format("The mass of body '{0}' can not be computed (density {1}).", m_strNameAttribute, dDensity));
			}

			// R * diag(local inertia) * R^T; Orientation's rows are the local axes, so it is R^T
			OMatrix axes = m_matPlacement.Orientation;
			OMatrix rotation = new OMatrix(axes);
			rotation.TransposeOrientation();
			OMatrix local = new OMatrix(new double[] { m * (sy * sy + sz * sz) / 12.0, 0, 0, 0, m * (sx * sx + sz * sz) / 12.0, 0, 0, 0, m * (sx * sx + sy * sy) / 12.0 });
			double[] arGlobal = (rotation * local * axes).GetArray();

			center = new TMatrix(new OMatrix(), CadMath.Point(m_matPlacement, new Vector(m_arSize) * 0.5));
			if (arInertia == null || arInertia.Length < 6)
			{
				arInertia = new double[6];
			}
			arInertia[0] = arGlobal[0];
			arInertia[1] = arGlobal[4];
			arInertia[2] = arGlobal[8];
			arInertia[3] = arGlobal[1];
			arInertia[4] = arGlobal[6];
			arInertia[5] = arGlobal[7];
			dMass = m;
			dVolume = dV;
			bClockwise = CadMath.Cross(axes.XVector, axes.YVector).DotProduct(axes.ZVector) < 0.0;
		}

		/// <summary>As above, but a failure sets bMassException (mass and volume 0) instead of throwing (every caller skips the exception).</summary>
		public void CalculateMassProperty(ref double dMass, ref double dVolume, ref TMatrix center, ref double[] arInertia, ref bool bMassException, double dDensity, bool bSkipException)
		{
			bool bClockwise = false;
			try
			{
				CalculateMassProperty(ref dMass, ref dVolume, ref center, ref arInertia, ref bClockwise, dDensity);
				bMassException = false;
			}
			catch (CalculateMassPropertyExeption)
			{
				bMassException = true;
				dMass = 0.0;
				dVolume = 0.0;
			}
		}

		#endregion

		/// <summary>Changes of the material reach the body's holders with the material as notifier.</summary>
		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestUpdate(objNotifier, arg);
			if (objNotifier != null && objNotifier == Material)
			{
				raise_OnUpdate(objNotifier, arg);
			}
		}

		#region IVisible

		public Layer Layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public bool FaceVisible
		{
			get { return true; }
		}

		#endregion

		#region ITransformable

		void ITransformable.CanBeTransformed(QueryTransform query)
		{
			// a kernel body follows any rigid placement
		}

		void ITransformable.Transform(TMatrix matT)
		{
			m_matPlacement = matT * m_matPlacement;
			Kernel.Notify(this, NotifyReason.PropertyUpdated);
			Kernel.Notify(this, NotifyReason.RecalcMassProp);
		}

		#endregion

		#region IReferencable

		/// <summary>Draws the twelve edges, placed by the reference, into the canvas.</summary>
		void IReferencable.Instantiate(Reference reference, Render.Canvas canvas)
		{
			TMatrix mat = (reference != null) ? reference.FullTransformation : new TMatrix();
			for (int i = 0; i < m_arEdge.Length; i++)
			{
				VectorBase[] arEnd = GetEdgeEnds(i);
				canvas.DrawLine(CadMath.Point(mat, arEnd[0]), CadMath.Point(mat, arEnd[1]));
			}
		}

		void IReferencable.MakeReference(LinkedList<Reference> lstRef)
		{
			lstRef.AddLast(new ReferenceBody(this));
		}

		bool IReferencable.Referencable
		{
			get { return true; }
		}

		bool IReferencable.Visible
		{
			get { return true; }
		}

		#endregion

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>&lt;Box name=".." size="sx sy sz" placement="16 values, row by row" faceColors=".." edgeColors=".."/&gt;</summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Box");
			if (m_strNameAttribute != null)
			{
				writer.WriteAttributeString("name", m_strNameAttribute);
			}
			writer.WriteAttributeString("size", Join(m_arSize));
			double[] arPlacement = new double[16];
			for (int i = 0; i < 16; i++)
			{
				arPlacement[i] = m_matPlacement[i / 4, i % 4];
			}
			writer.WriteAttributeString("placement", Join(arPlacement));
			writer.WriteAttributeString("faceColors", string.Join(" ", Array.ConvertAll(m_arFace, f => f.Color.ToString(CultureInfo.InvariantCulture))));
			writer.WriteAttributeString("edgeColors", string.Join(" ", Array.ConvertAll(m_arEdge, e => e.Color.ToString(CultureInfo.InvariantCulture))));
			writer.WriteEndElement();
		}

		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			bool bEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (bEmpty)
			{
				return;
			}
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.LocalName == "Box")
				{
					string strName = reader.GetAttribute("name");
					double[] arSize = Split(reader.GetAttribute("size"));
					double[] arPlacement = Split(reader.GetAttribute("placement"));
					int[] arFaceColor = Array.ConvertAll(Split(reader.GetAttribute("faceColors")), d => (int)d);
					int[] arEdgeColor = Array.ConvertAll(Split(reader.GetAttribute("edgeColors")), d => (int)d);
					int[] arColor = new int[18];
					Array.Copy(arFaceColor, arColor, 6);
					Array.Copy(arEdgeColor, 0, arColor, 6, 12);

					BuilderImport builder = new BuilderImport(strName, arSize, new double[] { arPlacement[3], arPlacement[7], arPlacement[11] }, arColor);
					m_builder = new BuilderChain(this, builder);
					m_strNameAttribute = strName;
					SetGeometry(builder);
					for (int i = 0; i < 16; i++)
					{
						m_matPlacement[i / 4, i % 4] = arPlacement[i];
					}
				}
				reader.Skip();
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		private static string Join(double[] arValue)
		{
			return string.Join(" ", Array.ConvertAll(arValue, d => d.ToString("R", CultureInfo.InvariantCulture)));
		}

		private static double[] Split(string strValue)
		{
			return Array.ConvertAll(strValue.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
				s => double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture));
		}

		#endregion
	}
}
