/*
 * Wraps one CAD body kept in the property object and exposes it as a list of at most one item,
 * empty when the property or its geometry is null. Builders, references, transform checks and
 * transforms, layer lookup and assignment, and navigator XML all iterate that list. The analysis
 * type is not kept on the body: it lives in a BodyAnalysisSetting stored under a fixed key in the
 * document's active simulation configuration, which is created on first use. The modal data are
 * plain fields whose setters mark the object modified.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using IXRANEX.Managed;
using IXRANEX.Managed.Simulation;
using Body = IXRANEX.Managed.CAD.Body;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Rigid/nodal/modal body built from one CAD body (Property.Geometry); mass from SolidBodyProperty;
	/// analysis type stored per simulation configuration.</summary>
	[Serializable]
	public class SolidBody : BodyBase<SolidBodyProperty>, IMFModalable, IBodyAnalysisType, IPartMarkerParent, IAttributeContainer, IHasBuilder, ITransformable
	{
		private ModeForMFModal[] m_arMode;
		private string m_strDFMFPath;
		private string m_strLastModifiedTimeToDFMFFile;

		public SolidBody(string strName, Body geometry)
			: base(strName)
		{
			Property.Geometry = geometry;
			Property.CenterMarker.ParentConnectable = this;
		}

		public override void Initialize(Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
			// Re-binds the centre marker to this body after the base initialisation, as the
			// constructor does.
			Property.CenterMarker.ParentConnectable = this;
		}

		#region Geometry

		[XmlIgnore]
		public override List<Body> Geometry
		{
			get
			{
				// A new list is built on each read, so adding to or clearing it never changes the
				// body.
				List<Body> lst = new List<Body>();
				if (this.Property != null && this.Property.Geometry != null)
				{
					lst.Add(this.Property.Geometry);
				}
				return lst;
			}
		}

		public ObjectBase[] GetBuilder()
		{
			List<ObjectBase> lst = new List<ObjectBase>();
			// With no geometry the builder array is empty.
			foreach (Body body in this.Geometry)
			{
				lst.Add(body);
			}
			return lst.ToArray();
		}

		protected override void MakeReferenceImpl(LinkedList<Reference> lstRef)
		{
			// The base references are added first, then those made by the geometry, into the same
			// list.
			base.MakeReferenceImpl(lstRef);
			foreach (Body body in this.Geometry)
			{
				((IReferencable)body).MakeReference(lstRef);
			}
		}

		void ITransformable.CanBeTransformed(QueryTransform query)
		{
			foreach (Body body in this.Geometry)
			{
				((ITransformable)body).CanBeTransformed(query);
			}
		}

		/// <summary>Moves the markers and the geometry of the body (the geometry's update, at once or at the
		/// session's end, puts a computed centre marker on the new centre).</summary>
		void ITransformable.Transform(TMatrix matT)
		{
			// The centre marker, the geometry and each marker all receive the same matrix, in that
			// order.
			this.Property.CenterMarker.Transform(matT);
			foreach (Body body in this.Geometry)
			{
				((ITransformable)body).Transform(matT);
			}
			foreach (Marker m in this.Property.Markers)
			{
				m.Transform(matT);
			}
		}

		#endregion

		#region Layer

		/// <summary>Active layer while the geometry or a marker is on it, else the hidden layer.</summary>
		protected override Layer GetLayerImpl()
		{
			// The cast throws InvalidCastException when the body is not in a Document3D.
			Document3D doc = (Document3D)this.Document;
			Layer layer = doc.LayerManager.ActiveLayer;
			// Checks the geometry, then the centre marker, then each marker, and returns the
			// active layer on the first match. For example, geometry on a hidden layer with one
			// marker on the active layer still yields the active layer.
			foreach (Body body in this.Geometry)
			{
				if (body.Layer == layer)
				{
					return layer;
				}
			}
			if (((IVisible)this.Property.CenterMarker).Layer == layer)
			{
				return layer;
			}
			foreach (Marker marker in this.Property.Markers)
			{
				if (((IVisible)marker).Layer == layer)
				{
					return layer;
				}
			}
			return doc.LayerManager.HiddenLayer;
		}

		protected override void SetLayerImpl(Layer layer)
		{
			// Only the geometry is moved here; the markers are left to the base implementation.
			base.SetLayerImpl(layer);
			foreach (Body body in this.Geometry)
			{
				body.Layer = layer;
			}
		}

		#endregion

		#region Model navigator

		protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
			{
				return false;
			}
			if (bHasChild)
			{
				XmlElement xmlGroupEle = xmlDom.CreateElement("GroupInfo");
				xmlGroupEle.SetAttribute("name", "Marker");
				xmlGroupEle.SetAttribute("type", typeof(Marker).ToString());
				xmlGroupEle.SetAttribute("use_name", "name");
				((INavigatorItem)this.Property.CenterMarker).GetModelNavigatorInformationImpl(xmlDom, xmlGroupEle, false);
				foreach (Marker marker in this.Property.Markers)
				{
					// A failing marker returns false before the group is appended, so no partial
					// Marker group reaches xmlEle.
					if (!GetGeneralMarkerInfo(xmlDom, xmlGroupEle, marker))
					{
						return false;
					}
				}
				xmlEle.AppendChild(xmlGroupEle);

				XmlElement xmlGeoEle = xmlDom.CreateElement("GroupInfo");
				xmlGeoEle.SetAttribute("type", "Geometry");
				xmlGeoEle.SetAttribute("use_name", "type");
				foreach (Body body in this.Geometry)
				{
					this.GetGeomModelNavigatorInfo(xmlDom, xmlGeoEle, this.Property, body);
				}
				xmlEle.AppendChild(xmlGeoEle);
			}
			return true;
		}

		#endregion

		#region IBodyAnalysisType

		/// <summary>Analysis type in the active simulation configuration (Rigid, or Nodal in mesh-free mode, by default).</summary>
		public BodyAnalysisType AnalysisType
		{
			get
			{
				DocumentAnalysis doc = this.Document as DocumentAnalysis;
				// Without an analysis document or an active configuration, the getter returns
				// Rigid and stores nothing, and the setter drops the value.
				if (doc == null || doc.ActiveSimulationConfiguration == null)
				{
					return BodyAnalysisType.Rigid;
				}
				BodyAnalysisSetting setting = GetAnalysisSetting(doc.ActiveSimulationConfiguration);
				// The first read in a configuration stores a default, so reading changes the
				// setting. That default is Nodal when "ActiveMode" is a string attribute
				// containing "MeshFree", and Rigid otherwise.
				if (!setting.Contains(this))
				{
					bool bMeshFree = false;
					if (doc.Attributes.ContainsKey("ActiveMode"))
					{
						AttributeValue<string> attr = doc.Attributes["ActiveMode"] as AttributeValue<string>;
						bMeshFree = attr != null && attr.Value != null && attr.Value.Contains("MeshFree");
					}
					setting.Add(this, bMeshFree ? BodyAnalysisType.Nodal : BodyAnalysisType.Rigid);
				}
				return setting.GetSelection(this);
			}
			set
			{
				DocumentAnalysis doc = this.Document as DocumentAnalysis;
				if (doc == null || doc.ActiveSimulationConfiguration == null)
				{
					return;
				}
				BodyAnalysisSetting setting = GetAnalysisSetting(doc.ActiveSimulationConfiguration);
				// The setter adds an entry on first use and overwrites it afterwards.
				if (!setting.Contains(this))
				{
					setting.Add(this, value);
				}
				else
				{
					setting.SetSelection(this, value);
				}
			}
		}

		private static BodyAnalysisSetting GetAnalysisSetting(Configuration simConf)
		{
			if (!simConf.ContainsToolkitSetting("BodyAnalysisSetting"))
			{
				// A missing setting is created empty and registered before it is returned; the
				// "as" cast gives null if the key holds another type.
				simConf.AddToolkitSetting("BodyAnalysisSetting", new BodyAnalysisSetting());
			}
			return simConf.GetToolkitSetting("BodyAnalysisSetting") as BodyAnalysisSetting;
		}

		#endregion

		#region IMFModalable

		[XmlArray("Modes")]
		[XmlArrayItem("Mode")]
		public ModeForMFModal[] ModeArray
		{
			get { return m_arMode; }
			set
			{
				// No validation is done; the array, the path and the time string are taken as
				// given.
				m_arMode = value;
				SetModified();
			}
		}

		public string DFMFPath
		{
			get { return m_strDFMFPath; }
			set
			{
				m_strDFMFPath = value;
				SetModified();
			}
		}

		public string LastModifiedTimeToDFMFFile
		{
			get { return m_strLastModifiedTimeToDFMFFile; }
			set
			{
				m_strLastModifiedTimeToDFMFFile = value;
				SetModified();
			}
		}

		#endregion
	}
}
