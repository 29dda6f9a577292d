using System;
using System.Collections.Generic;
using System.Diagnostics;
using IXRANEX.Managed;
using Body = IXRANEX.Managed.CAD.Body;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Mass properties of an assembled body: from the part's CAD bodies and materials (Solid/Density),
	/// copied from the part document's predefined mass (PreDefined), or given by the user (User).
	/// The centre marker is placed in this document: instance placement × the part's mass centre.</summary>
	[Serializable]
	public class AssembledBodyProperty : BodyProperty
	{
		private SolidBodyProperty.MassPropertyType m_enPropType;
		[NonSerialized]
		private bool m_bFailedRecalcMassOnDeserialization;

		public AssembledBodyProperty()
		{
			m_enPropType = SolidBodyProperty.MassPropertyType.Solid;
		}

		public SolidBodyProperty.MassPropertyType SolidMassPropertyType
		{
			get { return m_enPropType; }
			set
			{
				if (m_enPropType != value)
				{
					SetModified();
					m_enPropType = value;
				}
			}
		}

		/// <summary>Set when the mass could not be recalculated while the document was being opened (the part was not bound yet).</summary>
		public bool FailedRecalcMassOnDeserialization
		{
			get { return m_bFailedRecalcMassOnDeserialization; }
			set { m_bFailedRecalcMassOnDeserialization = value; }
		}

		private InstanceContainer OwnerContainer
		{
			get { return this.Owner as InstanceContainer; }
		}

		private PartDocument OriginalPart
		{
			get
			{
				InstanceContainer container = this.OwnerContainer;
				if (container == null || container.Instance == null || container.Instance.Assembly == null)
				{
					return null;
				}
				return container.Instance.Assembly.OriginalDocument as PartDocument;
			}
		}

		public void RecalcMassProperty()
		{
			RecalcMassPropertyCore();
		}

		private bool RecalcMassPropertyCore()
		{
			if (m_enPropType == SolidBodyProperty.MassPropertyType.User)
			{
				return true;
			}
			PartDocument part = this.OriginalPart;
			if (part == null || this.Document == null || this.CenterMarker == null)
			{
				return false;
			}
			Unit unitPart = part.GetCopyOfUnit();
			try
			{
				if (m_enPropType == SolidBodyProperty.MassPropertyType.PreDefined)
				{
					PartDocument.MassProperty mp = part.MassPropertyInfo;
					ReplaceMassProperty(mp.Mass.Value, mp.MomentOfInertiaValue, mp.MassCenter, unitPart);
					return true;
				}

				// from the CAD bodies of the part and their materials (Density: the part's density)
				List<VectorBase> lstPos = new List<VectorBase>();
				List<OMatrix> lstOri = new List<OMatrix>();
				List<double> lstMass = new List<double>();
				foreach (ObjectBase ob in part["Body"])
				{
					Body body = ob as Body;
					if (body == null)
					{
						continue;
					}
					double dMass = 0.0;
					double dVolume = 0.0;
					TMatrix matCenter = new TMatrix();
					double[] arInertia = new double[6];
					bool bException = false;
					double dDensity;
					if (m_enPropType == SolidBodyProperty.MassPropertyType.Density)
					{
						dDensity = part.MassPropertyInfo.Density.Value;
					}
					else
					{
						Material.IMaterial material = body.Material != null ? body.Material : part.GetDefaultMaterial(false);
						dDensity = material.DensityValue;
					}
					body.CalculateMassProperty(ref dMass, ref dVolume, ref matCenter, ref arInertia, ref bException, dDensity, true);
					if (dMass < 1e-100)
					{
						continue;
					}
					OMatrix omtx = new OMatrix();
					omtx[Coordinate.X][Coordinate.X] = arInertia[0];
					omtx[Coordinate.Y][Coordinate.Y] = arInertia[1];
					omtx[Coordinate.Z][Coordinate.Z] = arInertia[2];
					omtx[Coordinate.Y][Coordinate.X] = arInertia[3];
					omtx[Coordinate.Z][Coordinate.X] = arInertia[4];
					omtx[Coordinate.Z][Coordinate.Y] = arInertia[5];
					lstPos.Add(matCenter.Position);
					lstOri.Add(omtx);
					lstMass.Add(dMass);
				}

				MultiBodyCalculation.BodyInf ret = new MultiBodyCalculation.BodyInf(0.0);
				if (lstMass.Count > 0)
				{
					MultiBodyCalculation.GetTotalMassInertiaForAseembledBody(lstPos, lstOri, lstMass, lstMass.Count, ref ret);
				}
				else
				{
					ret.mass = 1.0;
					ret.Inertia[0] = ret.Inertia[1] = ret.Inertia[2] = 1.0;
				}
				Vector vecCenter = new Vector(ret.position[0], ret.position[1], ret.position[2]);
				TransformBase center = new TransformPointAndOrientation(new PointExpression(vecCenter), new OrientationMatrix());
				ReplaceMassProperty(ret.mass, ret.Inertia, center, unitPart);
				return true;
			}
			catch (CAD.Body.CalculateMassPropertyExeption)
			{
				throw;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
				return false;
			}
			finally
			{
				unitPart.Dispose();
			}
		}

		/// <summary>Takes mass, inertia (centre frame) and centre (part frame) given in sourceUnit into this document.</summary>
		public void ReplaceMassProperty(double dMass, double[] arInertia, TransformBase massCenter, Unit sourceUnit)
		{
			Unit unitThis = this.Document.GetCopyOfUnit();
			Unit.ConvertFactor factor = new Unit.ConvertFactor(sourceUnit, unitThis);
			try
			{
				this.Mass.Value = dMass * factor["M"];
				Variable[] arVar = this.MomentOfInertia;
				for (int i = 0; i < 6; i++)
				{
					arVar[i].Value = arInertia[i] * factor["ML^2"];
				}

				TMatrix matLocal = massCenter != null ? massCenter.TransformationMatrix : new TMatrix();
				for (int i = 0; i < 3; i++)
				{
					matLocal[i, 3] = matLocal[i, 3] * factor["L"];
				}
				InstanceContainer container = this.OwnerContainer;
				TMatrix matGlobal = (container != null && container.Instance != null) ? container.Instance.Transformation.TransformationMatrix * matLocal : matLocal;
				this.CenterMarker.Transformation.TransformationMatrix = matGlobal;
				this.CenterMarker.LinkRequestUpdate(null, new LinkEventArgs(NotifyReason.Transform));
			}
			finally
			{
				factor.Dispose();
				unitThis.Dispose();
			}
		}

		/// <summary>Names an unnamed marker of the body ("Marker1", "Marker2", …); empty for anything else.</summary>
		public override string GetUnnamedObjectName(object obUnnamed)
		{
			if (obUnnamed is Marker)
			{
				for (int i = 1; ; i++)
				{
					string strName = "Marker" + i.ToString();
					if (this.FindLocal(strName) == null)
					{
						return strName;
					}
				}
			}
			return String.Empty;
		}

		/// <summary>The part is bound only after the document is read: mark computed masses for recalculation then.</summary>
		protected override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			m_bFailedRecalcMassOnDeserialization = (m_enPropType != SolidBodyProperty.MassPropertyType.User);
		}
	}
}
