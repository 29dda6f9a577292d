/*
 * Holds the mass data of a single solid geometry: density, volume and a mass-property mode.
 * RecalcMassProperty derives mass and inertia from the geometry according to that mode and moves
 * the center marker to the computed pose. Recalculation is triggered by assigning Geometry and by
 * update or undo notifications. It is also triggered by density or material notifications, by
 * being added to a document outside history read or undo, and by deserializing imported geometry
 * whose mass is zero. Assigning a material in Solid mode also recalculates the symmetric
 * counterpart body.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using IXRANEX.Managed;
using IXRANEX.Managed.Utility;
using Body = IXRANEX.Managed.CAD.Body;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>
	/// This class stores all the necessary solid body properties such as name, mass, 
	/// moment of inertia etc. Defined as a serializable class the solid body properties 
	/// can be written to and read from a specified stream (see SolidBody). All the 
	/// reading and writing happens automatically.
	/// <para></para>
	/// This class is the OnDemand evaluation class for a SolidBody.
	/// </summary>
	[Serializable]
	public class SolidBodyProperty : BodyProperty
	{
		public static string GeometryName = "Geometry";

		/// <summary>
		/// In RecalcMassProperty, Solid uses the material density, or Density when there is no
		/// material. Density rescales the geometry result to Density times volume. User skips
		/// recalculation entirely. PreDefined has no branch, so only Volume is written, and it is
		/// set to 0.
		/// </summary>
		public enum MassPropertyType
		{
			Solid,
			Density,
			User,
			PreDefined
		}

		private MassPropertyType m_enPropType;

		private Child<IXRANEX.Managed.CAD.Body, IXRANEX.Managed.ObjectBase.Update> m_geom;
		private Child<Variable, IXRANEX.Managed.ObjectBase.Update> m_Density;

		/// <summary>
		/// The setter replaces the object held by the Child link rather than the link itself.
		/// </summary>
		public Variable Density { get { return m_Density; } set { m_Density.Object = value; } }

		/// <summary>
		/// Volume
		/// </summary>
		private double m_Volume;
		public double Volume
		{
			get { return m_Volume; }
			set
			{
				// SetModified runs only when the volume actually changes.
				if (m_Volume != value) { SetModified(); m_Volume = value; }
			}
		}

		public SolidBodyProperty()
		{
			// The Child links must exist before Geometry is assigned in the second constructor,
			// because that setter recalculates straight away.
			m_Density = new Child<Variable, IXRANEX.Managed.ObjectBase.Update>(this);
			m_geom = new Child<IXRANEX.Managed.CAD.Body, IXRANEX.Managed.ObjectBase.Update>(this);
			this.m_enPropType = MassPropertyType.Solid;
		}

		public SolidBodyProperty(IXRANEX.Managed.CAD.Body geom)
		{
			m_Density = new Child<Variable, IXRANEX.Managed.ObjectBase.Update>(this);
			m_geom = new Child<IXRANEX.Managed.CAD.Body, IXRANEX.Managed.ObjectBase.Update>(this);
			this.m_enPropType = MassPropertyType.Solid;
			this.Geometry = geom;
		}

		/// <summary>
		/// 단위 설정
		/// </summary>
		public override void Initialize(IXRANEX.Managed.Unit.ConvertFactor factor)
		{
			base.Initialize(factor);

			// Uses 7830.0 times the "M/L^3" conversion factor, formatted with the invariant
			// culture so the decimal separator is always '.'. Without a factor the value is "1.0".
			// A result of zero is forced to 1.0.
			Density = new Variable(factor != null ? (7830.0 * factor["M/L^3"]).ToString(CultureInfo.InvariantCulture) : "1.0");
			if (0.0 == Density.Value) Density.Value = 1.0; //대입.
		}

		public MassPropertyType SolidPropertyType
		{
			get { return this.m_enPropType; }
			set
			{
				// Changing the mode only marks the property as modified; it does not trigger a
				// recalculation.
				if (this.m_enPropType != value)
				{
					this.SetModified();
					this.m_enPropType = value;
				}
			}
		}

		[System.Xml.Serialization.XmlElement("Solid", typeof(IXRANEX.Managed.AbstractXmlSerializer<IXRANEX.Managed.CAD.Body>))]
		public IXRANEX.Managed.CAD.Body Geometry
		{
			get { return this.m_geom; }
			set
			{
				// Every assignment recalculates, including null, for which RecalcMassProperty
				// returns early.
				this.m_geom.Object = value;
				this.RecalcMassProperty();
			}
		}

        /// <summary>
        /// 관성, 바운딩박스 등을 재계산 할지 여부를 설정
        /// </summary>
        internal bool IsNotRecalcMassProperty { get; set; }

		private void RecalcMassProperty()
		{
			try
			{
				// Each guard returns before Volume or the center marker is touched: the
				// suppression flag, missing geometry, User mode, or the geometry's
				// SkipCalcMassProp.
				if (IsNotRecalcMassProperty) return;
				if (null == Geometry) return;
				if (this.SolidPropertyType == MassPropertyType.User) return;
				if (Geometry.SkipCalcMassProp) return;

				double mass = 0.0;
				TMatrix pos = new TMatrix();
				// Six inertia terms: indices 0 to 2 are the diagonal, and 3 to 5 are the products
				// Ixy, Iyz and Izx, as named in the Density branch.
				double[] I = new double[6];
				double volume = 0.0;
				double myDensity = Density.Value;

				bool bClockWise = false; // 이부분은 자코비안 계산용
				// bCalc is set only after a calculation succeeds, so the center marker is moved
				// only from a real result.
				bool bCalc = false;

				if (this.SolidPropertyType == MassPropertyType.Solid)
				{
					try
					{
						if (null != Geometry.Material)
						{
							// The material's density takes precedence over the Density variable in
							// Solid mode.
							myDensity = Geometry.Material.DensityValue;
						}

						//////////////////////////////////////////////////////////////////
                        Geometry.CalculateMassProperty(ref mass, ref volume, ref pos, ref I, ref bClockWise, myDensity);
						bCalc = true;
						// A zero, NaN or infinite mass or volume falls back to unit mass, unit
						// diagonal inertia and zero products. Volume is still set to the computed
						// value afterwards.
						if (0.0 == mass || double.IsNaN(mass) || double.IsInfinity(mass) || (0.0 == volume || double.IsNaN(volume) || double.IsInfinity(volume)))
						{
							this.Mass.Value = 1.0;
							this.MomentOfInertia[0].Value = this.MomentOfInertia[1].Value = this.MomentOfInertia[2].Value = 1.0;
							this.MomentOfInertia[3].Value = this.MomentOfInertia[4].Value = this.MomentOfInertia[5].Value = 0.0;
						}
						else
						{
							this.Mass.Value = mass;
							this.MomentOfInertia[0].Value = I[0];
							this.MomentOfInertia[1].Value = I[1];
							this.MomentOfInertia[2].Value = I[2];
							if (this.MomentOfInertia[3].Value != I[3]) this.MomentOfInertia[3].Value = I[3];
							if (this.MomentOfInertia[4].Value != I[4]) this.MomentOfInertia[4].Value = I[4];
							if (this.MomentOfInertia[5].Value != I[5]) this.MomentOfInertia[5].Value = I[5];
						}
						//////////////////////////////////////////////////////////////////
					}
					//29708 error 질량에 무한대가 나왔을때 가끔 MarkerPosition check함수에서 걸려서 볼트가 떨어지고 닫히는 에러가 발생! 
                    catch (Body.CalculateMassPropertyExeption ex)
					{
						// This exception type escapes to the outer handler. Any other exception is
						// logged and returns before Volume and the center marker are updated.
						throw ex;
					}
					catch (System.Exception ex)
					{
						Log.Trace(ex.Message);
						Trace.WriteLine(ex.StackTrace); // log에 추가...
						return;
					}
				}
				else if (this.SolidPropertyType == MassPropertyType.Density)
				{
					try
					{
                        Geometry.CalculateMassProperty(ref mass, ref volume, ref pos, ref I, ref bClockWise);
						bCalc = true;
						if (0.0 == mass || double.IsNaN(mass) || double.IsInfinity(mass) || (0.0 == volume || double.IsNaN(volume) || double.IsInfinity(volume)))
						{
							this.Mass.Value = 1.0;
							this.MomentOfInertia[0].Value = this.MomentOfInertia[1].Value = this.MomentOfInertia[2].Value = 1.0;
							this.MomentOfInertia[3].Value = this.MomentOfInertia[4].Value = this.MomentOfInertia[5].Value = 0.0;
						}
						else
						{
							// The geometry is evaluated without a density, and mass becomes
							// Density times volume, with inertia scaled by the same ratio.
							// Example: Density 2, volume 3, computed mass 3 gives Mass 6, a scale
							// of 2, and doubled inertia terms.
							this.Mass.Value = this.Density.Value * volume;

							// recalc
							double tmp = this.Mass.Value / mass;
							this.MomentOfInertia[0].Value = I[0] * tmp;
							this.MomentOfInertia[1].Value = I[1] * tmp;
							this.MomentOfInertia[2].Value = I[2] * tmp;
							double Ixy = I[3] * tmp;
							double Iyz = I[4] * tmp;
							double Izx = I[5] * tmp;
							if (this.MomentOfInertia[3].Value != Ixy) this.MomentOfInertia[3].Value = Ixy;
							if (this.MomentOfInertia[4].Value != Iyz) this.MomentOfInertia[4].Value = Iyz;
							if (this.MomentOfInertia[5].Value != Izx) this.MomentOfInertia[5].Value = Izx;
						}
					}
                    catch (Body.CalculateMassPropertyExeption ex)
					{
						throw ex;
					}
					catch (System.Exception ex)
					{
						Log.Trace(ex.Message);
						Trace.WriteLine(ex.StackTrace);
						return;
					}
				}

				this.Volume = volume;

				//marker
				if (null != CenterMarker)
				{
					if (bCalc)
					{
						TransformBase m = this.CenterMarker.Transformation;

						if (null != m)
						{
							bool isValidExecute = false;
							// The matrix is assigned only if the transform is not already a
							// TransformPointAndOrientation holding the same matrix.
							if (m is TransformPointAndOrientation && m.TransformationMatrix == pos) isValidExecute = true; //SolidSolver에 의해서 갱신되면.
							if (false == isValidExecute) m.TransformationMatrix = pos;
						}
					}
				}
			}
			catch (CircularReferenceExeption)
			{
				// CircularReferenceExeption is rethrown unchanged, and
				// CalculateMassPropertyExeption is traced and rethrown. Any other exception is
				// shown in an error message box and swallowed.
				throw;
			}
            //29708 error 질량에 무한대가 나왔을때 가끔 MarkerPosition check함수에서 걸려서 볼트가 떨어지고 닫히는 에러가 발생! 
            catch (Body.CalculateMassPropertyExeption exx)
            {
                Trace.WriteLine(exx.ToString());
                throw exx;
            }
            catch (System.Exception ex)
			{
                System.Windows.Forms.MessageBox.Show(ex.Message, Resource.GetText("ID_CAPTION_ERROR"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			try
			{
				// Recalculation on update or undo happens first, then material or density
				// handling, and base.LinkRequestUpdate runs last.
				if (arg.Reason == NotifyReason.PropertyUpdated || arg.Reason == NotifyReason.Undo)
				{
					this.RecalcMassProperty();
				}

				DestroyEventArgs de = arg as DestroyEventArgs;
                IXRANEX.Managed.Material.IMaterial iMaterial = null;

                if ((iMaterial = objNotifier as IXRANEX.Managed.Material.IMaterial) != null)
				{
                    if (null != de)
					{
						// A material-assignment destroy notification switches the body to Density
						// mode, copies the material's density and recalculates.
						if (DestroyType.AssignMaterial == de.Type)
						{
							this.SolidPropertyType = MassPropertyType.Density;
                            Density.Value = iMaterial.DensityValue;
							this.RecalcMassProperty();
						}
					}
					else
					{
                        // Other material notifications in Solid mode attach the material to the
                        // geometry and recalculate.
                        if (iMaterial != null && this.SolidPropertyType == MassPropertyType.Solid)
						{
                            this.Geometry.Material = iMaterial;
							this.RecalcMassProperty();

							//자동으로 symmetric에 있는 것과 mass값을 맞춰 줌.
							try
							{
                                string strOppositeSymmetryName = (Owner as INamed).Name;

                                // The counterpart is temporarily put in Density mode with the
                                // material density, recalculated, and then set back to Solid. Any
                                // failure, such as the name not being found or a failed cast, is
                                // only logged.
                                strOppositeSymmetryName = strOppositeSymmetryName.MakeOppositeSymmetricName();

                                SolidBody symBody = (SolidBody)Document.Find(strOppositeSymmetryName);

								symBody.Property.Density.Value = iMaterial.DensityValue;
								symBody.Property.SolidPropertyType = SolidBodyProperty.MassPropertyType.Density;
								symBody.Property.RecalcMassProperty();
								symBody.Property.SolidPropertyType = SolidBodyProperty.MassPropertyType.Solid;
							}
							catch (System.Exception exx)
							{
								IXRANEX.Managed.Utility.Log.Trace(exx.Message);
								System.Diagnostics.Trace.WriteLine(exx.StackTrace);
							}
						}
					}
				}
				else
				{
					// A notification from the Density variable itself triggers a recalculation.
					if (objNotifier == this.Density) 
						this.RecalcMassProperty();
				}

				base.LinkRequestUpdate(objNotifier, arg);
			}
			//29708
			catch (Body.CalculateMassPropertyExeption ex)
			{
				// A CalculateMassPropertyExeption from any step is traced and swallowed here, so
				// base.LinkRequestUpdate is skipped in that case.
				Trace.WriteLine(ex.ToString());
			}
		}

		public override void LinkAddedToDocument(Object objNotifier, AddToDocEventArgs arg)
		{
			base.LinkAddedToDocument(objNotifier, arg);

			if (this.Document != null)
			{
				IXRANEX.Managed.History.IHistorySupport historySupport = this.Document;

				if (historySupport != null)
				{
					// No recalculation happens while history is reading or undoing, which keeps
					// the restored values.
					if (historySupport.HistoryManager.State == IXRANEX.Managed.History.HistoryManagerState.Read ||
						historySupport.HistoryManager.State == IXRANEX.Managed.History.HistoryManagerState.Undo)
					{
						return; //evaluate 하지 않음...
					}
				}
			}

			this.RecalcMassProperty();
		}

        protected override void OnDeserialization(object sender)
        {
            try
            {
                base.OnDeserialization(sender);

                //md파일을 읽어 들이는데 MomentOfInertia 값이 없어 값이 저장 되지 않아 
                //에러나는 것을 방지
                if (0 == this.MassValue && this.SolidPropertyType != MassPropertyType.User)
                {
                    if (this.Geometry.Builder.Contains(typeof(IXRANEX.Managed.CAD.BuilderImport)))
                    {
                        RecalcMassProperty();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        public override void GeomUpdate(GetRelationInfoEventArgs arg)
        {
            // Forwards the request to the single geometry with Owner as the sender, and requires
            // Geometry to be set.
            this.Geometry.raise_OnUpdate(this.Owner, arg);
        }
	}
}
