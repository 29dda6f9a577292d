/*
 * Declares the enums and interfaces that the DAFUL model code uses to classify joints, marker
 * parents, reference frames, smoothing and body analysis, and the contracts for connectable,
 * contactable, force, load, node-set and connector entities. Nothing here holds state or runs
 * code; the types relate only through inheritance, with IConnectable and IContactable at the roots
 * of the marker-parent and contact branches. Point-and-direction queries return a bool and pass
 * their results back through ref VectorBase parameters.
 */
using System;
using System.Collections.Generic;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL;
using IXRANEX.Managed.CAD;
using VMObjBase;
using System.Xml;

namespace IXRANEX.Managed.DAFUL
{
	#region Element Type
	/// <summary>
	/// None is 0, so it is the default value of an unassigned JointType field.
	/// </summary>
	public enum JointType
	{
		None = 0,
		Revolute = 1,
		Translational = 2,
		Cylindrical = 3,
	}

	/// <summary>
	/// Values start at 1, so a zero-initialized field of this type matches no named member.
	/// </summary>
	public enum MarkerParentType
	{
		NBODY = 1,
		FBODY = 2,
		RBODY = 3,
		MBODY = 4,
		NCONNECT = 5,
		RBE	= 6,
		MFBODY = 7
	}
	/// <summary>
	/// Frame kinds get explicit numbers; None at 0 is what a default-initialized field reads as.
	/// </summary>
	public enum MarkerReferenceFrameType
	{
		None		= 0,	// just for some utilities
		SubSystem	= 1,
		NBody		= 2,
		FBody		= 3,
		RBody		= 4,
		Frame		= 5
	}
	/// <summary>
	/// AUTOMATIC is 0 and therefore the default for an unset field.
	/// </summary>
	public enum SurfaceSmoothing
	{
		AUTOMATIC = 0,
		NO_SMOOTHING = 1,
		SMOOTHING = 2
	}
	
	/// <summary>
	/// With no explicit values, the numbering is Rigid = 0, Nodal = 1 and Modal = 2, so Rigid is
	/// the default, and inserting a member shifts every later value.
	/// </summary>
	public enum BodyAnalysisType
	{
		Rigid,
		Nodal,
		Modal
	}

	public enum ChangeAssemblyType
	{
		SubSystem = 0,
		NodalBody = 1
	}

	/// <summary>
	/// Numbered in declared order, from XX = 0 through YZ = 5.
	/// </summary>
	public enum MomentOfInertia
	{
		XX
		,YY
		,ZZ
		,XY
		,XZ
		,YZ
	}
	#endregion

	#region Interfaces
	public interface ICouplerComponent
	{
		TMatrix GetTransformationMatrix();
		JointType GetJointType();
	}
	
	public interface IGeometricalComponent
	{
		bool GetGeometryNavigatorInformation(XmlDocument xmlDom, XmlElement xmlEle);
		bool GetPointDirection(ref VectorBase point, ref VectorBase direction, IReferencable reference);
	}

	public interface IForceComponent
	{
		Marker GetBaseMarker();
		Marker GetActionMarker();
		TransformBase GetBaseTransform();
		TransformBase GetActionTransform();

		IConnectable GetBaseParentConnectable();
		IConnectable GetActionParentConnectable();
	}

	public interface IMarkerParent
	{
		MarkerParentType ParentType { get;}
        MarkerReferenceFrameType ReferenceFrameType { get;}
	}

	/// <summary>
	/// ConnectablePostfixName and ConnectablePosition are write-only in this contract, so callers
	/// cannot read them back through IConnectable.
	/// </summary>
	public interface IConnectable : IMarkerParent, IEntityRelation, IHasBody// Don't need to checking ISubEntity, because IMarkerParent is not extended from ISubEntity.
	{
		TMatrix Center { get;}

		string		ConnectableName			{get;}
		string		ConnectableFullName		{get;}
		string		ConnectablePostfixName	{set;}
		Vector		ConnectablePosition		{set;}
		ObjectBase	ConnectableBody			{get;}
	}

	/// <summary>
	/// Re-listing IMarkerParent, IEntityRelation and IHasBody adds nothing, because IConnectable
	/// already inherits them.
	/// </summary>
	public interface IConnectableHasGeometry : IConnectable, IMarkerParent, IEntityRelation, IHasBody// Don't need to checking ISubEntity, because IMarkerParent is not extended from ISubEntity.
	{
		List<Body> Geometry
		{
			get;
		}
	}

	/// <summary>
	/// Declares GetPointDirection with the same signature as IGeometricalComponent's without
	/// inheriting that interface, so a class implementing both can satisfy both with one public
	/// method.
	/// </summary>
	public interface IContactableGeometry2Dot5D : IConnectable, IMarkerParent, IEntityRelation, IHasBody
	{
        bool GetPointDirection(ref VectorBase point, ref VectorBase direction, IReferencable reference);
	}

	/// <summary>
	///	Interface for ContactDefination.cs
	///	This can be changed to Class later.
	/// </summary>
	public interface IContactGeometry
	{
		Linker<IContactable> _Geometry {get; set;}
		Variable MaxPenetration{ get; set;}
		InvisibleMarker ReferenceMarker{get;}
			
		ObjectBase.ConvertKey GeometryParentKey{get;}
			
		/// <summary>
		/// Unlike the IGeometricalComponent form, this takes no IReferencable argument.
		/// </summary>
		bool GetPointDirection(ref VectorBase point, ref VectorBase direction);
	}

	/// <summary>
	///	Interface for ContactDefination.cs
	/// This can be changed to Class later.
	/// </summary>
	public interface IContactGeometry3D : IContactGeometry
	{
		Variable HalfThickness { get; set;}

		SurfaceSmoothing SurfaceSmoothingType { get; set;}
		
		/// <summary>
		/// Also takes no IReferencable, unlike IContactableRigid3D.GetPointDirectionOnGeometry.
		/// </summary>
		bool GetPointDirectionOnGeometry(ref VectorBase point, ref VectorBase direction);
	}

	public interface IContactable : IGeometricalComponent, IEntityRelation, IBodyAnalysisType, IHasBody
	{
		/// <summary>
		/// Reports success as a bool and writes the value through the ref parameter.
		/// </summary>
		bool GetDefaultMaxPenetration(ref double dMaxPenetration, IReferencable reference);
		
		bool IsBaseGeometry
		{
			get;
			set;
		}
		bool IsActionGeometry
		{
			get;
			set;
		}
	}

	public interface IContactable3D : IContactable, IGeometricalComponent, IEntityRelation, IBodyAnalysisType, IHasBody
	{
		/// <summary>
		/// MaxPenetration is read-only here, while IContactGeometry exposes a setter for its own
		/// MaxPenetration.
		/// </summary>
		Variable MaxPenetration { get;}
		Variable HalfThickness { get; set;}

		SurfaceSmoothing SurfaceSmoothingType { get; set;}
	}

	public interface IPLoadComponent : IGeometricalComponent
	{
		uint GetPatchCount();

        /// <summary>
        /// Returns void, so unlike GetPointDirection it gives no success flag.
        /// </summary>
        void GetCenterPositionDirection(uint index, ref VectorBase center, ref VectorBase direction, IReferencable reference);
	}

	public interface INodeSet : IGeometricalComponent
	{
		uint GetPointCount();

        /// <summary>
        /// Returns the position directly instead of through a ref parameter.
        /// </summary>
        VectorBase GetPointPosition(uint index, IReferencable reference);
	}

	public enum RegionType
	{
		Node, Point
	}

	public interface IRegion
	{
		RegionType Type{ get; }
	} 

	public interface IPointRegion : IRegion
	{
		Vector[] GetPoints();
	}

	public interface IContactableRigid : IContactable, IGeometricalComponent, IEntityRelation, IBodyAnalysisType, IHasBody
	{
		IConnectable Connectable{ get; }
	} 

	public interface IContactableRigid2D :  IContactableRigid, IContactable, IGeometricalComponent, IEntityRelation, IBodyAnalysisType, IHasBody
	{
		ObjectBase ParentBody { get; }
		bool IsCloseLoop { get;}
		VectorBase[] GetPoints();
		VectorBase[] GetPointsAboutOrigin();
		/// <summary>
		/// Fills the caller's list, sets bCloseLoop through ref and returns an int.
		/// </summary>
		int GetProfilePoint(ref bool bCloseLoop, ref List<VectorBase> lst);
	}

	/// <summary>
	/// Combines the rigid and the 3D contactable branches, so an implementer must supply both
	/// GetPointDirection forms and the 3D surface properties.
	/// </summary>
	public interface IContactableRigid3D :  IContactableRigid, IContactable3D, IContactable, IGeometricalComponent, IEntityRelation, IBodyAnalysisType, IHasBody
	{
		bool IsRepresentedAsBSurface{get; set;}
		bool GetPointDirectionOnGeometry(ref VectorBase point, ref VectorBase direction, IReferencable reference);
	}

	public interface IBodyAnalysisType
	{
		BodyAnalysisType AnalysisType
		{
			get;
		}
	}

	public interface IMFModalable
	{
		ModeForMFModal[] ModeArray
		{
			get;
			set;
		}
		string DFMFPath
		{
			get;
			set;
		}
		string LastModifiedTimeToDFMFFile
		{
			get;
			set;
		}
	}

	public interface ITorqueReferenceForBearing
	{
		/// <summary>
		/// Z_of_Marker_of_Parent_Body or Z_of_Joint
		/// </summary>
		string TorqueReferenceType
		{
			get;
		}
	}

	public interface IGapTarget
	{
		Variable Gap
		{
			get;
		}
	}

	public interface IGapSupport
	{
		IGapTarget[] Target
		{
			get;
		}
	}

	public interface IHasCenterMarkerForGround
	{
		bool IsZeroPosition
		{
			get;
		}
	}

	public interface IHasPlacing
	{
		InstanceContainer[] Paths
		{
			get;
		}
	}

	public interface ICustomFullName
	{
		string GetFullName(Document doc);
	}
    public interface IChangableAssembly
    {
		/// <summary>
		/// 실제 변경해줘야 할 Document
		/// </summary>
		Document ChangedDocument
		{
			get;
		}
		string FilePath
		{
			get;
		}

		void RemoveDuplicatedReference();
    }
    public interface IHasSubChangableEntity
    {
        void GetSubChangableEntity(Dictionary<string, ObjectBase> dicObj);
    }
    public interface IConnector : IEntityRelation
    {
        INamed BaseMarkerParent { get; } // NODE, RBODY, MFBODY만
        INamed ActionMarkerParent { get; } // NODE, RBODY, MFBODY만
        /// <summary>
        /// Markers can be set, but their parents are read-only through this interface.
        /// </summary>
        Marker BaseMarker { set; get; }
        Marker ActionMarker { set; get; }

        IMarker ConnectorReferenceMarker { get; } // 실제 Connector의 위치를 나타내는 marker. 이것이 base나 action의 Position 즉 Z 방향을 나타낸다.
    }
	#endregion
}
