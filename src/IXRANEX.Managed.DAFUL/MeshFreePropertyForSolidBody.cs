/*
 * An obsolete, serializable settings holder for mesh-free processing of a solid body. It stores a
 * precision, a geometry type, geometry output settings, a GINF file path and an analysis level
 * group behind plain get/set properties with no validation.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
    [Obsolete]
	[Serializable]
    public class MeshFreePropertyForSolidBody : LinkContainer
	{
		// メンバ
		private uint m_nGeomPrecision;
		private MeshFreeGeometryType m_eGeomType;
		private AttributeMeshFreeGeometryOutputProperty m_GeomOutputProp;
        private String m_GINFFilePath;
        private MeshFreeAnalysisLevelGroup m_AnalysisLevelGroup;        //階層化しない、g3に変更された

		/// <summary>
		/// Defaults are precision 6, FEModalShape geometry, and an output property built from the
		/// three variables and flags shown with Analyze output. The path starts empty, and the
		/// six-level group has level index 2 switched on by this constructor.
		/// </summary>
		public MeshFreePropertyForSolidBody()
		{
			this.m_nGeomPrecision = 6;
			this.m_eGeomType = MeshFreeGeometryType.FEModalShape;
			this.m_GeomOutputProp = new AttributeMeshFreeGeometryOutputProperty( new Variable( "3.0" ), new Variable( "5.0" ), new Variable( "1.0" ), 
				true, false, false, true, true, true, MeshFreeOutputType.Analyze );
            m_GINFFilePath = String.Empty;
			this.m_AnalysisLevelGroup = new MeshFreeAnalysisLevelGroup( 6 );
			this.m_AnalysisLevelGroup[ 2 ].UseThisLevel = true;
		}
		public uint GeometryPrecision
		{
			set{ this.m_nGeomPrecision = value; }
			get{ return this.m_nGeomPrecision; }
		}
		public MeshFreeGeometryType GeometryType
		{
			set{ this.m_eGeomType = value; }
			get{ return this.m_eGeomType; }
		}
		public AttributeMeshFreeGeometryOutputProperty GeometryOutputProperty
		{
			set{ this.m_GeomOutputProp = value; }
			get{ return this.m_GeomOutputProp; }
		}
        public String GINFFilePath
        {
            set { this.m_GINFFilePath = value; }
            get { return this.m_GINFFilePath; }
        }
		public MeshFreeAnalysisLevelGroup AnalysisLevelGroup
		{
			set{ this.m_AnalysisLevelGroup = value; }
			get{ return this.m_AnalysisLevelGroup; }
		}

	}
}
