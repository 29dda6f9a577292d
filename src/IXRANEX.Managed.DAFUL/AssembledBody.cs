/*
 * Represents an assembly instance as a body in analysis models, keeping its mass data, center
 * marker and extra markers in an AssembledBodyProperty child object. Most geometry and mass
 * questions go to the instance's original part document. Link notifications from instances,
 * reference bodies, materials and part documents trigger mass recalculation or replacement. The
 * m_bSkipRecalculateMass flag is set while Redraw re-notifies the references, so those echoes are
 * ignored. The per-body analysis type (rigid, nodal, modal) is stored in a BodyAnalysisSetting in
 * each simulation configuration and created on demand.
 */
namespace IXRANEX.Managed.DAFUL
{
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Generic;
	using global::System.Linq;
	using global::System.Text;
	using global::System.Windows.Forms;
	using global::System.Xml;
	using global::System.Xml.Serialization;
	using global::IXRANEX.Managed.CAD;

	/// <summary>
	/// Body backed by an assembly instance; mass, center marker and markers live in the property
	/// child, and geometry and modes come from the instance's original part document.
	/// </summary>
	[Serializable]
	public class AssembledBody : InstanceContainer, IMarkerCreatable, IFacesetCreatable, IConnectableNotReference, Render.IDrawIcon, IConnectableHasGeometry, IMassProp, IChainable, IChainedSegmentConnector, IHasBuilder, IBodyAnalysisType, IMFModalable, ITemperatureComponent, IHeatGenerationComponent, IGeometricalComponent, IContactableGeometry2Dot5D, IConnectable, IMarkerParent, IEntityRelation, IHasBody, IBody, ICustomFullName
	{
	    #region Members
		/// <summary>
		/// Child wrapper that owns the AssembledBodyProperty and ties it to this body as its owner.
		/// </summary>
		private Child<AssembledBodyProperty, Update> m_propertyAssembledBody;
        /// <summary>
        /// Not serialized, so it is false again after deserialization; it is true only inside
        /// Redraw, where LinkRequestUpdate returns at once so reference transform echoes do not
        /// trigger mass recalculation.
        /// </summary>
        [NonSerialized]
        private bool m_bSkipRecalculateMass;

        #endregion

	    /// <summary>
	    /// Leaves the property object empty; Initialize creates one if it is still null when the
	    /// body is set up.
	    /// </summary>
	    public AssembledBody()
		{
			m_propertyAssembledBody = new Child<AssembledBodyProperty, Update>( this );
            m_bSkipRecalculateMass = false;
		}

        /// <summary>
        /// Unlike the parameterless constructor, this creates the property object at once.
        /// </summary>
        public AssembledBody( string strName, Instance instance )
            : base( strName, instance )
        {
            m_propertyAssembledBody = new Child<AssembledBodyProperty, Update>( this );
            m_propertyAssembledBody.Object = new AssembledBodyProperty();
            m_bSkipRecalculateMass = false;
        }

        #region Method

        /// <summary>
        /// The order matters: base initialization first, then the property object is ensured, its
        /// values are converted with the unit factor, and only then does the center marker get this
        /// body as its connectable parent.
        /// </summary>
        override public void Initialize( IXRANEX.Managed.Unit.ConvertFactor factor )
        {
            base.Initialize( factor );

            if ( m_propertyAssembledBody.Object == null )
            {
                m_propertyAssembledBody.Object = new AssembledBodyProperty();
            }

            PropertyOfAssembledBody.Initialize( factor );

            PropertyOfAssembledBody.CenterMarker.ParentConnectable = this;
        }
        #endregion


        #region Property
        /// <summary>
        /// 強剛体部品に付随するAssembledBodyPropertyを取得・設定します。
        /// </summary>
        public AssembledBodyProperty PropertyOfAssembledBody
        {
            get
            {
                // The cast uses the conversion that Child provides to reach the wrapped object.
                return (AssembledBodyProperty)m_propertyAssembledBody;
            }
            set
            {
                m_propertyAssembledBody.Object = value;
            }
        }
        #endregion

		#region override LinkRequestUpdate
		/// <summary>
		/// Dispatches by notifier type and reason: Instance transforms redraw and recalculate,
		/// ReferenceBody parent changes and material mass changes recalculate, PartDocument mass
		/// changes copy predefined values in, and all else goes to the base.
		/// </summary>
		override public void LinkRequestUpdate( Object objNotifier, LinkEventArgs arg )
		{
            // Set by Redraw, so notifications raised during a redraw stop here.
            if (m_bSkipRecalculateMass)
            {
                return;
            }
			// Only a transform that comes from an Instance is handled here; transforms from other
			// notifiers fall through to the later branches or the base.
			if ( arg.Reason == NotifyReason.Transform && ( objNotifier as Instance ) != null )
			{
				this.Redraw();
				this.PropertyOfAssembledBody.RecalcMassProperty();
			}
            else if ( arg.Reason == NotifyReason.ParentChanged )
            {
                // A parent change from any other notifier is ignored without calling the base.
                if ( ( objNotifier as CAD.ReferenceBody ) != null && this.PropertyOfAssembledBody != null )
                {
                    this.PropertyOfAssembledBody.RecalcMassProperty();
                }
            }
            else if ( ( objNotifier as Material.IMaterial ) != null && arg.Reason == NotifyReason.Mass )
            {
                this.PropertyOfAssembledBody.RecalcMassProperty();
            }
            else if ( ( objNotifier as PartDocument ) != null && arg.Reason == NotifyReason.MassPropertyChanged )
            {
                var source = objNotifier as PartDocument;
                if ( source == null )
                {
                    throw new Exception( Utility.Resource.GetText( "ID_MSG_PartDocumentIsNull" ) );
                }

                // User-entered or other mass types keep their values; only predefined mass follows
                // the part document.
                if ( SolidBodyProperty.MassPropertyType.PreDefined != this.PropertyOfAssembledBody.SolidMassPropertyType )
                {
                    return;
                }

                // The unit copy lets the property convert the source values, and it is disposed
                // once the values are replaced.
                var unit = source.GetCopyOfUnit();
                this.PropertyOfAssembledBody.ReplaceMassProperty( source.MassPropertyInfo.Mass.Value, source.MassPropertyInfo.MomentOfInertiaValue, source.MassPropertyInfo.MassCenter, unit );

                unit.Dispose();
            }
			else 
			{
                base.LinkRequestUpdate( objNotifier, arg );
			}
		}
		#endregion
        #region override LinkRequestDestroy

        /// <summary>
        /// A ReferenceBody deleted while neither document is closing triggers mass recalculation.
        /// Other destroy notifications remove this body from the analysis setting of every
        /// configuration before the base call.
        /// </summary>
        public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
        {
            if (this.Document != null)
            {
                //PropertyOfAssembledBody.Parent: PartDocument will call close document and delete reference body. In this case,
                //object will have no chance to call LinkRequestUpdate like LinkAssemblyDocument delete reference. So handle in
                //destroy.
                if (!(this.Document as Document3D).DoingClose && arg != null && arg.Reason == NotifyReason.DeleteObject &&
                    (objNotifier as CAD.ReferenceBody) != null && PropertyOfAssembledBody != null)
                {
                    // When the deleted body's own document is closing, this returns before the
                    // base call.
                    if ((objNotifier as Reference).Object != null && ((objNotifier as Reference).Object.Document as Document3D).DoingClose)
                    {
                        return;
                    }

                    this.PropertyOfAssembledBody.RecalcMassProperty();
                }
                else //DelectMultiBody may delete multi-bodies by delete document, but both of property and assy have refererce instances.
                {
                    // A plain 3D document holds no analysis settings, so only the base call is
                    // made.
                    DocumentAnalysis doc = this.Document as DocumentAnalysis;
                    if (doc == null)
                    {
                        // a plain 3D document holds no analysis settings
                        base.LinkRequestDestroy(objNotifier, arg);
                        return;
                    }

                    BodyAnalysisSetting setting = null;
                    // GetAnalysisSetting returns null for a configuration without a setting, and
                    // the Contains check skips settings that never registered this body.
                    foreach (IXRANEX.Managed.Simulation.Configuration simConf in doc.Configurations)
                    {
                        setting = GetAnalysisSetting(simConf);
                        if (setting != null && setting.Contains(this))
                        {
                            setting.Remove(this);
                        }
                    }
                }
            }
            
            base.LinkRequestDestroy(objNotifier, arg);
        }

        #endregion
		/// <summary>
		/// On a name mismatch, each ReferencePartSetFace reference gets a name-changed notification
		/// before the base fix-up runs.
		/// </summary>
		override public bool FixUp( ObjectBase ob )
		{
		    //RenoveParentのエラー回避
		    if (ob.Name != this.Name)
		    {
		        foreach (Reference obj in this.Instance.References)
		        {
		            if (typeof (ReferencePartSetFace).IsInstanceOfType(obj))
		            {
		                raise_OnUpdate(obj, new NameChangedEventArgs(obj.Name));
		            }
		        }
		    }
		    return base.FixUp( ob );
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the center marker moves when mass is User, or
		/// when it is PreDefined and the part document's own type is User; in other cases the
		/// marker is left as it is.
		/// </summary>
		protected override void TransformImpl( TMatrix matT )
		{
			if ( SolidBodyProperty.MassPropertyType.User == this.PropertyOfAssembledBody.SolidMassPropertyType ||
				SolidBodyProperty.MassPropertyType.PreDefined == this.PropertyOfAssembledBody.SolidMassPropertyType &&
				PartDocument.MassPropertyType.User == ( base.Instance.Assembly.OriginalDocument as PartDocument ).MassPropertyInfo.SolidPropertyType )
			{
                this.PropertyOfAssembledBody.CenterMarker.Transform( matT );
			}

			base.TransformImpl( matT );
		}

		#region Interface IRedrawCallback
		/// <summary>
		/// Raises a Transform update on each reference while the skip flag is set, so
		/// LinkRequestUpdate ignores the resulting notifications.
		/// </summary>
		override public void Redraw()
		{
			m_bSkipRecalculateMass = true;

		    foreach (Reference reference in Instance.References)
		    {
		        reference.raise_OnUpdate(reference, new LinkEventArgs(NotifyReason.Transform));
		    }

            m_bSkipRecalculateMass = false;
		}
		#endregion

		#region Interface IAutoNamer

		/// <summary>
		/// The property names its own objects first; an empty string means it has no name for the
		/// object, and the base then supplies one.
		/// </summary>
		override public string GetUnnamedObjectName( object obUnnamed )
		{
		    if (PropertyOfAssembledBody != null)
		    {
		        var ret = PropertyOfAssembledBody.GetUnnamedObjectName( obUnnamed );
		        if ( String.Empty != ret )
		        {
		            return ret;
		        }
		    }
		    return base.GetUnnamedObjectName( obUnnamed );
		}

		/// <summary>
		/// Objects of the property win over the base lookup. Names that contain the
		/// predefined-marker token are resolved through the original part document to the matching
		/// reference. Other names never resolve to a ReferencePartMarker.
		/// </summary>
		override public ObjectBase FindLocal( string strName )
		{
			ObjectBase ret = PropertyOfAssembledBody.FindLocal(strName);
		    if (ret != null)
		    {
		        return ret;
		    }

		    ObjectBase returnMarker = base.FindLocal(strName);
		    if (strName.Contains(ReferencePartMarker.PredefinedName))
		    {
		        // Removes the token and then one more leading character, so the token followed by
		        // one separator character and "M1" gives "M1". A name equal to the token alone
		        // leaves an empty string, and Substring(1) on it throws.
		        var lastMarkerName = strName.Replace(ReferencePartMarker.PredefinedName, string.Empty).Substring(1);
		        var sourceOriginalObject = Instance.Assembly.OriginalDocument.Find(lastMarkerName);

		        foreach (var reference in Instance.References)
		        {
		            // The match is by prototype identity: the reference whose prototype is the
		            // object found in the original document.
		            if (reference.Prototype == sourceOriginalObject)
		            {
		                return reference;
		            }
                }

                if (returnMarker is ReferencePartMarker)
                {
                    return returnMarker;
                }

                return returnMarker;
		    }

            // For names without the token, a base result that is a ReferencePartMarker is hidden
            // and null is returned.
            return returnMarker is ReferencePartMarker ? null : returnMarker;
		}
		#endregion

		/// <summary>
		/// After the base arguments, the center marker and then each extra marker are appended in
		/// dictionary order.
		/// </summary>
		public override void GetArgumentList( LinkedList<ObjectBase> lstObj )
		{
			base.GetArgumentList( lstObj );

			if ( this.PropertyOfAssembledBody.CenterMarker != null )
			{
				lstObj.AddLast( this.PropertyOfAssembledBody.CenterMarker );
			}
			if ( this.PropertyOfAssembledBody.Markers != null )
			{
				foreach ( Marker mk in this.PropertyOfAssembledBody.Markers )
				{
					lstObj.AddLast( mk );
				}
			}
		}

		/// <summary>
		/// Nodal maps to MFBODY and Modal to MBODY; Rigid and any other type give RBODY.
		/// </summary>
		public MarkerParentType ParentType
		{
			get
			{
				if ( BodyAnalysisType.Nodal == this.AnalysisType )
				{
					return MarkerParentType.MFBODY;
				}
				else if ( BodyAnalysisType.Modal == this.AnalysisType )
				{
					return MarkerParentType.MBODY;
				}
                else
                {
					return MarkerParentType.RBODY;
				}
			}
		}

		public MarkerReferenceFrameType ReferenceFrameType
		{
			get
			{
				return MarkerReferenceFrameType.RBody;
			}
		}

		#region Interface IConnected

		/// <summary>
		/// The connection frame is the center marker's transformation, not the instance's
		/// placement.
		/// </summary>
		TMatrix IConnectable.Center
		{
			get
			{
				return this.PropertyOfAssembledBody.CenterMarker.TransformationMatrix;
			}
		}

		public string ConnectableName
		{
			get
			{
				return Name;
			}
		}


		public string ConnectableFullName
		{
			get
			{
				return FullName;
			}
		}

		/// <summary>
		/// Both setters accept and discard the value.
		/// </summary>
		public string ConnectablePostfixName
		{
			set	{ }
		}

		public Vector ConnectablePosition
		{
			set	{ }
		}

		public ObjectBase ConnectableBody
		{
			get
			{
				return this;
			}
		}

	    #endregion

		public IBody Body
		{
			get
			{
				return this;
			}
		}

		#region interface IMassProp
		/// <summary>
		/// Returns mass, center position and orientation from the center marker. The tensor uses
		/// the six-element order XX, YY, ZZ, YX, ZX, ZY. For bGlobal, the stored local tensor is
		/// rotated with the center marker orientation before the six values are taken.
		/// </summary>
		void IMassProp.GetMassProp( ref Double dMass, VectorBase vecCenterPosition, OMatrix matOrientation, Double[] arTensor, bool bGlobal )
		{
			dMass = PropertyOfAssembledBody.Mass.Value;

			// Components are copied into the caller's objects rather than replacing them, so the
			// caller's references stay valid.
			VectorBase vecCenter = this.PropertyOfAssembledBody.CenterMarker.Position;
			vecCenterPosition.X = vecCenter.X;
			vecCenterPosition.Y = vecCenter.Y;
			vecCenterPosition.Z = vecCenter.Z;

			OMatrix matOrient = this.PropertyOfAssembledBody.CenterMarker.Orientation;
			matOrientation.XVector.X = matOrient.XVector.X;
			matOrientation.XVector.Y = matOrient.XVector.Y;
			matOrientation.XVector.Z = matOrient.XVector.Z;

			matOrientation.YVector.X = matOrient.YVector.X;
			matOrientation.YVector.Y = matOrient.YVector.Y;
			matOrientation.YVector.Z = matOrient.YVector.Z;

			matOrientation.ZVector.X = matOrient.ZVector.X;
			matOrientation.ZVector.Y = matOrient.ZVector.Y;
			matOrientation.ZVector.Z = matOrient.ZVector.Z;

			Double[] arInertia = this.PropertyOfAssembledBody.MomentOfInertiaValue;
			// Local request: the stored six values are returned unchanged.
			if ( !bGlobal )
			{
				arTensor[0] = arInertia[0];
				arTensor[1] = arInertia[1];
				arTensor[2] = arInertia[2];
				arTensor[3] = arInertia[3];
				arTensor[4] = arInertia[4];
				arTensor[5] = arInertia[5];
			}
			else
			{
				// Expands the six values into a symmetric 3x3 matrix; elements 3, 4 and 5 each
				// fill both mirrored off-diagonal cells.
				OMatrix localTensor = new OMatrix();
				localTensor[Coordinate.X][Coordinate.X] = arInertia[0];
				localTensor[Coordinate.Y][Coordinate.Y] = arInertia[1];
				localTensor[Coordinate.Z][Coordinate.Z] = arInertia[2];
				localTensor[Coordinate.Y][Coordinate.X] = arInertia[3];
				localTensor[Coordinate.Z][Coordinate.X] = arInertia[4];
				localTensor[Coordinate.Z][Coordinate.Y] = arInertia[5];
				localTensor[Coordinate.X][Coordinate.Y] = arInertia[3];
				localTensor[Coordinate.X][Coordinate.Z] = arInertia[4];
				localTensor[Coordinate.Y][Coordinate.Z] = arInertia[5];

				OMatrix globalOriTrans = new OMatrix( matOrient );
				globalOriTrans.TransposeOrientation();

				// Computes transpose(orientation) * local * orientation with the OMatrix product.
				OMatrix globalTensor = globalOriTrans * localTensor * matOrient;
				arTensor[0] = globalTensor[Coordinate.X][Coordinate.X];
				arTensor[1] = globalTensor[Coordinate.Y][Coordinate.Y];
				arTensor[2] = globalTensor[Coordinate.Z][Coordinate.Z];
				arTensor[3] = globalTensor[Coordinate.Y][Coordinate.X];
				arTensor[4] = globalTensor[Coordinate.Z][Coordinate.X];
				arTensor[5] = globalTensor[Coordinate.Z][Coordinate.Y];
			}
		}

		/// <summary>
		/// Forces the mass type to User, writes mass, center and orientation into the center
		/// marker, then stores the inertia. For bGlobal the inertia is first converted back to
		/// local values, so a Get followed by a Set with the same flag gives the same tensor for an
		/// orthonormal orientation.
		/// </summary>
		void IMassProp.SetMassProp( Double dMass, VectorBase vecCenterPosition, OMatrix matOrientation, Double[] arTensor, bool bGlobal )
		{
			PropertyOfAssembledBody.SolidMassPropertyType = SolidBodyProperty.MassPropertyType.User;
			this.PropertyOfAssembledBody.Mass.Value = dMass;

			// Writes into the objects returned by Position and Orientation, component by
			// component.
			VectorBase vecCenter = this.PropertyOfAssembledBody.CenterMarker.Position;
			vecCenter.X = vecCenterPosition.X;
			vecCenter.Y = vecCenterPosition.Y;
			vecCenter.Z = vecCenterPosition.Z;

			OMatrix matOrient = this.PropertyOfAssembledBody.CenterMarker.Orientation;
			matOrient.XVector.X = matOrientation.XVector.X;
			matOrient.XVector.Y = matOrientation.XVector.Y;
			matOrient.XVector.Z = matOrientation.XVector.Z;

			matOrient.YVector.X = matOrientation.YVector.X;
			matOrient.YVector.Y = matOrientation.YVector.Y;
			matOrient.YVector.Z = matOrientation.YVector.Z;

			matOrient.ZVector.X = matOrientation.ZVector.X;
			matOrient.ZVector.Y = matOrientation.ZVector.Y;
			matOrient.ZVector.Z = matOrientation.ZVector.Z;

			// Notifies the center marker once both position and orientation are written, before
			// the inertia is stored.
			PropertyOfAssembledBody.CenterMarker.LinkRequestUpdate( null, new LinkEventArgs( NotifyReason.Transform ) );

			if ( !bGlobal )
			{
				this.PropertyOfAssembledBody.MomentOfInertia[0].Value = arTensor[0];
				this.PropertyOfAssembledBody.MomentOfInertia[1].Value = arTensor[1];
				this.PropertyOfAssembledBody.MomentOfInertia[2].Value = arTensor[2];
				this.PropertyOfAssembledBody.MomentOfInertia[3].Value = arTensor[3];
				this.PropertyOfAssembledBody.MomentOfInertia[4].Value = arTensor[4];
				this.PropertyOfAssembledBody.MomentOfInertia[5].Value = arTensor[5];
			}
			else
			{
				OMatrix globalTensor = new OMatrix();
				globalTensor[Coordinate.X][Coordinate.X] = arTensor[0];
				globalTensor[Coordinate.Y][Coordinate.Y] = arTensor[1];
				globalTensor[Coordinate.Z][Coordinate.Z] = arTensor[2];
				globalTensor[Coordinate.Y][Coordinate.X] = arTensor[3];
				globalTensor[Coordinate.Z][Coordinate.X] = arTensor[4];
				globalTensor[Coordinate.Z][Coordinate.Y] = arTensor[5];
				globalTensor[Coordinate.X][Coordinate.Y] = arTensor[3];
				globalTensor[Coordinate.X][Coordinate.Z] = arTensor[4];
				globalTensor[Coordinate.Y][Coordinate.Z] = arTensor[5];

				OMatrix ltgTrans = new OMatrix( matOrient );
				ltgTrans.TransposeOrientation();

				// Inverse of the product in GetMassProp: orientation * global *
				// transpose(orientation).
				OMatrix localTensor = matOrient * globalTensor * ltgTrans;
				this.PropertyOfAssembledBody.MomentOfInertia[0].Value = localTensor[Coordinate.X][Coordinate.X];
				this.PropertyOfAssembledBody.MomentOfInertia[1].Value = localTensor[Coordinate.Y][Coordinate.Y];
				this.PropertyOfAssembledBody.MomentOfInertia[2].Value = localTensor[Coordinate.Z][Coordinate.Z];
				this.PropertyOfAssembledBody.MomentOfInertia[3].Value = localTensor[Coordinate.Y][Coordinate.X];
				this.PropertyOfAssembledBody.MomentOfInertia[4].Value = localTensor[Coordinate.Z][Coordinate.X];
				this.PropertyOfAssembledBody.MomentOfInertia[5].Value = localTensor[Coordinate.Z][Coordinate.Y];
			}
		}
		#endregion

		#region Model navigator

		//マーカは、[NAME] = "Marker",[TYPE] = typeof(Marker),UseName= "Name",_1stGenを入れ込む
		private  Boolean GetMarkerModelNavigatorInfo( System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, Marker marker )
		{
			if ( marker == null )
			{
				return false;
			}
			((INavigatorItem)marker).GetModelNavigatorInformationImpl( xmlDom, xmlEle , false);
		    return true;
		}

	    /// <summary>
	    /// After the base data, and only when children are requested, adds a Marker group, a
	    /// Predefined Marker group for ReferencePartMarker references and a Contact Geometry group
	    /// for ReferencePartSetFace references. Any failing entry returns false, and groups
	    /// appended before that stay in the XML.
	    /// </summary>
	    protected override Boolean GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, Boolean bHasChild)
        {
            if (!base.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild))
            {
                return false;
            }

				if ( bHasChild )
				{
					//通常のマーカージョイント設定を処理
					XmlElement xmlMarkerGroupEle = xmlDom.CreateElement( "GroupInfo" );
					xmlMarkerGroupEle.SetAttribute( "name", "Marker" );
					xmlMarkerGroupEle.SetAttribute( "type", typeof( Marker ).FullName );
					xmlMarkerGroupEle.SetAttribute( "use_name", "name" );
					//--Because this PropertyOfAssembledBody have one and only one CenterMarker, so we must have only one.
					if ( !GetMarkerModelNavigatorInfo( xmlDom, xmlMarkerGroupEle, this.PropertyOfAssembledBody.CenterMarker ) )
					{
						return false;
					}

					xmlEle.AppendChild( xmlMarkerGroupEle );

					if ( this.PropertyOfAssembledBody.Markers.Count > 0 )
					{
						Collections.NamedObjectDictionary<Marker> markers = this.PropertyOfAssembledBody.Markers;
						foreach ( Marker marker in markers )
						{
							// Each extra marker becomes an EntityInfo child of the same group that
							// the center marker filled.
							if ( !GetGeneralMarkerInfo( xmlDom, xmlMarkerGroupEle, marker ) )
							{
								return false;
							}
							xmlEle.AppendChild( xmlMarkerGroupEle );
						}
					}

					//PreDefinedのマーカーは、Attribute：なし、[NAME] = "Predefined Marker"をいれ込む
					XmlElement xmlPredefinedGroupEle = null;
					foreach ( Reference obj in this.Instance.References )
					{
						if ( typeof( ReferencePartMarker ).IsInstanceOfType( obj ) )
						{
							// The group is created on the first predefined marker found, so a body
							// without any gets no empty group.
							if ( xmlPredefinedGroupEle == null )
							{
								xmlPredefinedGroupEle = xmlDom.CreateElement( "GroupInfo" );
								xmlPredefinedGroupEle.SetAttribute( "type", "Predefined Marker" );
								xmlPredefinedGroupEle.SetAttribute( "use_name", "type" );
							}

							if ( !GetPredefinedMarkerInfo( xmlDom, xmlPredefinedGroupEle, obj as ReferencePartMarker ) )
							{
								return false;
							}
						}
					}
					if ( xmlPredefinedGroupEle != null )
					{
						xmlEle.AppendChild( xmlPredefinedGroupEle );
					}

					//ContactGeometryは、Attribute：なし、[NAME] = "Contact Geometry"をいれ込む
					XmlElement xmlContactGroupEle = null;
					foreach ( Reference ob in this.Instance.References )
					{
						if ( typeof( ReferencePartSetFace ).IsInstanceOfType( ob ) )
						{
							if ( xmlContactGroupEle == null )
							{
								xmlContactGroupEle = xmlDom.CreateElement( "GroupInfo" );
								xmlContactGroupEle.SetAttribute( "type", "Contact Geometry" );
								xmlContactGroupEle.SetAttribute( "use_name", "type" );
							}

							// Marks the face reference so the navigator keeps it; the key check
							// stops a second navigator build from adding the attribute again.
							if ( !ob.Attributes.ContainsKey( "AttributeNotDeleteFromNavigator" ) )
							{
								ob.Attributes.Add( "AttributeNotDeleteFromNavigator", new AttributeNotDeleteFromNavigator() );
							}
							XmlElement xmlEleChild = xmlDom.CreateElement( "EntityInfo" );
							( ob as ReferencePartSetFace ).GetGeometryNavigatorInformation( xmlDom, xmlEleChild );
							xmlContactGroupEle.AppendChild( xmlEleChild );
						}
					}
					if ( xmlContactGroupEle != null )
					{
						xmlEle.AppendChild( xmlContactGroupEle );
					}
				}

				return true;
			}

		/// <summary>
		/// Any exception is shown to the user in an error message box, and false is returned
		/// instead of rethrowing.
		/// </summary>
		protected bool GetGeneralMarkerInfo( System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, Marker marker )
		{
			try
			{
				XmlElement xmlEleChild = xmlDom.CreateElement( "EntityInfo" );
				if ( !marker.GetModelNavigatorInformationBase( xmlDom, xmlEleChild, true ) )
				{
					return false;
				}
				xmlEle.AppendChild( xmlEleChild );

				return true;
			}
			catch ( Exception e )
			{
			    MessageBox.Show(e.Message, Utility.Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			    return false;
			}
		}

		/// <summary>
		/// Writes the predefined marker as an EntityInfo child and adds its key as upper-case hex,
		/// so a key of 255 becomes "0xFF"; exceptions are shown in a message box and give false.
		/// </summary>
		protected bool GetPredefinedMarkerInfo( System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle, ReferencePartMarker marker )
		{
			try
			{
				XmlElement xmlEleChild = xmlDom.CreateElement( "EntityInfo" );
				if ( !marker.GetModelNavigatorInformationImpl( xmlDom, xmlEleChild , false) )
				{
					return false;
				}

				UIntPtr u = marker.Key;
				String keyValue = "0x" + u.ToUInt64().ToString("X");
				xmlEleChild.SetAttribute( "display_key", keyValue );
				xmlEle.AppendChild( xmlEleChild );

				return true;
			}
			catch ( Exception e )
			{
			    MessageBox.Show(e.Message, Utility.Resource.GetText("ID_CAPTION_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			    return false;
			}
		}
		#endregion

		#region interface Render:IDrawIcon
		/// <summary>
		/// Updates the icon by sending a Transform notification to the center marker with no
		/// notifier.
		/// </summary>
		void Render.IDrawIcon.ReDraw()
		{
			this.PropertyOfAssembledBody.CenterMarker.LinkRequestUpdate( null, new LinkEventArgs( NotifyReason.Transform ) );
		}

		void Render.IDrawIcon.ReDrawForHistory()
		{
			( (Render.IDrawIcon) this ).ReDraw();
		}

		#endregion


		#region IConnectableHasGeometry メンバ

		/// <summary>
		/// Returns the CAD bodies of the original part document in collection order; each read of
		/// Geometry builds a new list and throws if the instance, assembly or part document is
		/// missing.
		/// </summary>
		public ObjectBase[] GetBuilder()
		{
			ObjectBase[] lst = new ObjectBase[this.Geometry.Count];
			for ( int i = 0; i < this.Geometry.Count; i++ )
			{
				lst[i] = this.Geometry[i];
			}

			return lst;
		}

		#endregion

		#region IGeometryExporter Members

		/// <summary>
		/// Fills name (FullName without its first character), full_name, runtime type name and hex
		/// key. It returns false when the name is null or empty, without writing anything.
		/// </summary>
		public bool GetGeometryNavigatorInformation( System.Xml.XmlDocument xmlDom, System.Xml.XmlElement xmlEle )
		{
			//Irregular condition
			if ( this.Name == null || this.Name.Equals( String.Empty ) )
			{
				return false;
			}

			xmlEle.SetAttribute( "name", this.FullName.Substring( 1 ) );

			if ( this.FullName == null || this.FullName.Equals( String.Empty ) )
			{
				return false;
			}
			xmlEle.SetAttribute( "full_name", this.FullName );

			String typeName = this.GetType().ToString();
			if ( typeName == null || typeName.Equals( String.Empty ) )
			{
				return false;
			}
			xmlEle.SetAttribute( "type", typeName );
			xmlEle.SetAttribute( "use_name", "name" );

			UIntPtr u = this.Key;
			// Formatted like the predefined-marker keys, for example 4096 becomes "0x1000".
			String keyString = "0x" + u.ToUInt64().ToString("X");
			if ( keyString == null || keyString.Equals( String.Empty ) )
			{
				return false;
			}
			xmlEle.SetAttribute( "key", keyString );

			return true;
		}

		#endregion

		#region IConnected メンバ


		/// <summary>
		/// Uses the owning InstanceContainer when there is one, otherwise this body. It takes the
		/// first CAD body of that instance's original document and returns false when there is no
		/// body.
		/// </summary>
		public bool GetPointDirection( ref VectorBase point, ref VectorBase direction, IReferencable reference )
		{
			InstanceContainer container = this.Owner as InstanceContainer;
			if ( container == null )
			{
				container = this;
			}
			Document3D doc = container.Instance.Assembly.OriginalDocument;
			List<CAD.Body> bodies = new List<Body>();
			foreach ( object obj in doc["Body"] )
			{
				if ( obj is CAD.Body )
				{
					bodies.Add( obj as CAD.Body );
				}
			}
			if ( 0 == bodies.Count )
			{
				return false;
			}
			CAD.Body body = bodies[0];
			point = new Vector();
			direction = new Vector();
			return body.GetPointAndDirection( ref point, ref direction );
		}

		#endregion

		#region ILayerCallback メンバ

		/// <summary>
		/// Returns the hidden layer unless a non-material reference, the center marker or any extra
		/// marker sits on the active layer. A body without an instance always reports the active
		/// layer.
		/// </summary>
		override protected Layer GetLayerImpl()
		{
			bool bUsingWeakLayer = true;

			Layer normalLayer = ( Document as Document3D ).LayerManager.ActiveLayer;
			Layer weakLayer = ( Document as Document3D ).LayerManager.HiddenLayer;


			if ( this.Instance == null )
			{
				return normalLayer;
			}
			foreach ( object obj in Instance.References )
			{
				// Material references are left out of the check, so their layer never keeps the
				// body on the active layer.
				if ( typeof( Material.IMaterial ).IsInstanceOfType( ( obj as Reference ).Prototype ) )
				{
					continue;
				}
				if ( ( obj as Reference ).Layer != null && ( obj as Reference ).Layer == normalLayer )
				{
					bUsingWeakLayer = false;
					break;
				}
			}
			if ( this.PropertyOfAssembledBody.CenterMarker.Layer == normalLayer )
			{
				bUsingWeakLayer = false;
			}
			foreach ( Marker obj in this.PropertyOfAssembledBody.Markers )
			{
				if ( obj.Layer == normalLayer )
				{
					bUsingWeakLayer = false;
				}
			}

			if ( bUsingWeakLayer )
			{
				return weakLayer;
			}
			else
			{
				return normalLayer;
			}
		}

		/// <summary>
		/// After the base assignment, the center marker and each extra marker are moved to the same
		/// layer.
		/// </summary>
		override protected void SetLayerImpl( Layer layer )
		{
			base.SetLayerImpl( layer );

			this.PropertyOfAssembledBody.CenterMarker.Layer = layer;

			foreach ( IVisible obj in this.PropertyOfAssembledBody.Markers )
			{
				obj.Layer = layer;
			}
		}

		#endregion

		#region IReferencable メンバ

		/// <summary>
		/// The order is fixed: the instance's references expand first, then a connectable reference
		/// to this body, then the center marker, then each extra marker.
		/// </summary>
		override protected void MakeReferenceImpl( LinkedList<Reference> lstRef )
		{
			Reference[] refObjects = base.Instance.References;
			foreach ( Reference refObj in refObjects )
			{
				refObj.MakeReference( lstRef );
			}

			lstRef.AddLast( new ReferenceConnectable( this ) );
			lstRef.AddLast( new ReferenceMarker( this.PropertyOfAssembledBody.CenterMarker ) );
			foreach ( Marker obj in this.PropertyOfAssembledBody.Markers )
			{
				lstRef.AddLast( new ReferenceMarker( obj ) );
			}
		}

		#endregion

		#region IHistoryItem メンバ

		/// <summary>
		/// Joins the base targets with the update targets of the center marker and of each extra
		/// marker. It then adds pending destroy targets, except the property, the center marker and
		/// objects that skip updates. Duplicates among the first three lists are kept.
		/// </summary>
		override public List<IEventProvider> GetTargetListForUpdate()
		{
			List<IEventProvider> targetList = base.GetTargetListForUpdate();
			List<IEventProvider> listMarker = this.PropertyOfAssembledBody.CenterMarker.GetTargetListForUpdate();

			List<IEventProvider> listMarkers = new List<IEventProvider>();
			foreach ( Marker marker in this.PropertyOfAssembledBody.Markers )
			{
				List<IEventProvider> list = marker.GetTargetListForUpdate();
				listMarkers.AddRange( list );
			}

			List<IEventProvider> listResult = new List<IEventProvider>();
			listResult.AddRange( targetList );
			listResult.AddRange( listMarker );
			listResult.AddRange( listMarkers );

			List<ObjectBase> objList = new List<ObjectBase>();
			objList.Add( this.PropertyOfAssembledBody );
			objList.Add( this.PropertyOfAssembledBody.CenterMarker );

			List<ObjectBase> subObjs = UntypedEventCore.GetInvocationDestroyTargetList();
			foreach ( ObjectBase obj in subObjs )
			{
				if ( !objList.Contains( obj ) && !obj.SkipUpdateObjectImpl() )
				{
					listResult.Add( obj );
				}
			}

			return listResult;

		}

		#endregion

		/// <summary>
		/// Not serialized to XML; the list is rebuilt from the part document's "Body" collection on
		/// each read, keeping only CAD Body entries.
		/// </summary>
		[XmlIgnore]
		public virtual List<Body> Geometry
		{
			get
			{
				List<Body> ret = new List<Body>();
				if ( Instance == null )
				{
					throw new Exception( Utility.Resource.GetText( "ID_MSG_InstanceOfAssembledBodyIsNull" ) );
				}
				Assembly assy = this.Instance.Assembly;
				if ( assy == null )
				{
					throw new Exception( Utility.Resource.GetText( "ID_MSG_AssemblyIsNull" ) );
				}

				PartDocument doc = assy.OriginalDocument as PartDocument;
				if ( doc == null )
				{
					throw new Exception( Utility.Resource.GetText( "ID_MSG_PartDocumentIsNull" ) );
				}
				foreach ( object obj in doc["Body"] )
				{
					if ( obj is Body )
					{
						ret.Add( obj as Body );
					}
				}
				return ret;
			}
		}

		#region IBodyAnalysisType Members

		/// <summary>
		/// Outside analysis documents this is always Rigid. In an analysis document, the first read
		/// creates the setting if needed and registers this body as Nodal when the ActiveMode
		/// attribute text contains "MeshFree", otherwise as Rigid, so reading the value can change
		/// the setting.
		/// </summary>
		public BodyAnalysisType AnalysisType
		{
			get
			{
				DocumentAnalysis mf = Document as DocumentAnalysis;

				if ( mf != null )
				{
					var isMeshFreeMode = false;
					if ( Document.Attributes.ContainsKey( "ActiveMode" ) )
					{
						var attr = Document.Attributes["ActiveMode"] as AttributeValue<string>;
						if ( attr != null && attr.Value != null && attr.Value.Contains( "MeshFree" ) )
						{
							isMeshFreeMode = true;
						}
					}

					BodyAnalysisSetting is_setting = null;
					if ( ( is_setting = GetAnalysisSetting() ) == null )
					{
						InitAnlaysisSetting();
						is_setting = GetAnalysisSetting();
					}
					if ( !is_setting.Contains( this ) )
					{
						if ( isMeshFreeMode )
						{
							is_setting.Add( this, BodyAnalysisType.Nodal );
						}
						else
						{
							is_setting.Add( this, BodyAnalysisType.Rigid );
						}
					}
					return is_setting.GetSelection( this );
				}
				else
				{
					return BodyAnalysisType.Rigid;
				}
			}

			// Ignored outside analysis documents; otherwise the setting is created if needed
			// before the selection is stored.
			set
			{
				DocumentAnalysis mf = Document as DocumentAnalysis;
				if ( mf != null )
				{
					BodyAnalysisSetting is_setting = null;
					if ( ( is_setting = GetAnalysisSetting() ) == null )
					{
						InitAnlaysisSetting();
						is_setting = GetAnalysisSetting();
					}
					is_setting.SetSelection( this, value );
				}
			}
		}

		#region Port from VCMOPartAssembly

		/// <summary>
		/// Reads the setting of the active simulation configuration and throws when the document is
		/// not an analysis document or has no active configuration.
		/// </summary>
		private BodyAnalysisSetting GetAnalysisSetting()
		{
			var doc = Document as DocumentAnalysis;
			if (doc == null)
			{
				throw new Exception("The Document type object can not be converted to DocumentAnalysis type");
			}

			var simConf = doc.ActiveSimulationConfiguration;
			if (simConf == null)
			{
				throw new Exception("The Document type object can not be converted to DocumentAnalysis type");
			}

			return GetAnalysisSetting( simConf );
		}

		private BodyAnalysisSetting GetAnalysisSetting( IXRANEX.Managed.Simulation.Configuration simConf )
		{
            if ( simConf == null )
            {
                throw new Exception( "The Document type object can not be converted to DocumentAnalysis type" );
            }

			// Null when the configuration has no such toolkit setting or holds one of another
			// type.
			return simConf.GetToolkitSetting( "BodyAnalysisSetting" ) as BodyAnalysisSetting;
		}

		private void InitAnlaysisSetting()
		{
			var doc = Document as DocumentAnalysis;
            if ( doc == null )
            {
                throw new Exception( "The Document type object can not be converted to DocumentAnalysis type." );
            }

			InitAnlaysisSetting( doc.ActiveSimulationConfiguration );
		}

		/// <summary>
		/// Adds a setting only when none exists, so repeated calls leave an existing setting and
		/// its selections as they are.
		/// </summary>
		private void InitAnlaysisSetting( Managed.Simulation.Configuration simConf )
		{
            if ( simConf == null )
            {
                throw new Exception( "The simulation configuration is null." );
            }

			if ( !simConf.ContainsToolkitSetting( "BodyAnalysisSetting" ) )
			{
				var setting = new BodyAnalysisSetting();
				simConf.AddToolkitSetting( "BodyAnalysisSetting", setting );
			}
		}

		/// <summary>
		/// Unlike the destroy path, these variants throw when no setting exists rather than
		/// skipping the removal.
		/// </summary>
		private void RemoveAnalysisType()
		{
			var setting = GetAnalysisSetting();
            if ( setting == null )
            {
                throw new Exception( "The analysis setting object is null." );
            }

			setting.Remove( this );
		}

		private void RemoveAnalysisType( Managed.Simulation.Configuration simConf )
		{
			BodyAnalysisSetting is_setting = GetAnalysisSetting( simConf );
			if ( is_setting == null )
			{
				throw new Exception( "The analysis setting object is null." );
			}

			is_setting.Remove( this );
		}

		#endregion

		#endregion

		#region IMFModalable Members

		/// <summary>
		/// Values are always read from the original part document; assigned values, such as from
		/// XML deserialization, are discarded.
		/// </summary>
		[System.Xml.Serialization.XmlArrayAttribute( "Modes" )]
		[System.Xml.Serialization.XmlArrayItemAttribute( "Mode" )]
		public ModeForMFModal[] ModeArray
		{
			get
			{
				return ( Instance.Assembly.OriginalDocument as PartDocument ).Modes;
			}
			set
			{
			}
		}

		public String DFMFPath
		{
			get
			{
				return ( Instance.Assembly.OriginalDocument as PartDocument ).DFMFFilePath;
			}
			set
			{
			}
		}

		public String LastModifiedTimeToDFMFFile
		{
			get
			{
				return ( Instance.Assembly.OriginalDocument as PartDocument ).LastModifiedTimeToDFMFFile;
			}
			set
			{
			}
		}

		#endregion

		#region IParent Members

        /// <summary>
        /// Children are the base children plus the connectors found among pending destroy targets.
        /// </summary>
        override protected IEnumerable<ObjectBase> GetChildListImpl()
        {
            var list = base.GetChildListImpl().ToList();
            list.AddRange( GetConnectorList( UntypedEventCore.GetInvocationDestroyTargetList() ) );
            return list;
        }

        /// <summary>
        /// Keeps only markers whose container is a connector. Each connector is added once, and
        /// only when the document resolves its name to that same object.
        /// </summary>
        private List<ObjectBase> GetConnectorList( List<ObjectBase> target )
        {
            List<ObjectBase> retList = new List<ObjectBase>();

            foreach ( ObjectBase obj in target )
            {
                Marker markerOriginal = obj as Marker;
                if ( markerOriginal != null )
                {
                    var connector = markerOriginal.Container as IConnector;
                    if ( connector != null )
                    {
                        ObjectBase parent = Document.FindLocal( ( connector as INamed ).Name );
                        if ( parent != null && !( retList.Contains( connector as ObjectBase ) ) && parent.Equals( connector ) )
                        {
                            retList.Add( connector as ObjectBase );
                        }
                    }
                }
            }

            return retList;
        }

        #endregion

        #region ICustomFullName Members
        /// <summary>
        /// In a hidden document the name is the separator followed by Name instead of the full
        /// path.
        /// </summary>
        string ICustomFullName.GetFullName( Document doc )
		{
            if ( doc is IHiddenDocument )
            {
                return INamedImpl.NameSeperator + Name;
            }
            return FullName;
		}
		#endregion
	}
}
