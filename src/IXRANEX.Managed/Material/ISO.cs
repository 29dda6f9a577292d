using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRANEX.Managed.Material
{
	/// <summary>Isotropic material (its density is what the model layer uses).</summary>
	[Serializable]
	public class ISO : SubEntity, IMaterial, IReferencable
	{
		private Child<Variable, LinkContainer.Update> m_density;
		private string m_strComment;

		public ISO(string strName)
			: base(strName)
		{
			m_density = new Child<Variable, LinkContainer.Update>(this);
			m_strComment = string.Empty;
		}

		/// <summary>Steel by default: 7830 kg/m^3 in document units.</summary>
		public override void Initialize(Unit.ConvertFactor factor)
		{
			base.Initialize(factor);
			if (m_density.Object == null)
			{
				m_density.Object = new Variable(factor != null ? (7830.0 * factor["M/L^3"]).ToString(CultureInfo.InvariantCulture) : "7830");
			}
		}

		public double DensityValue
		{
			// Reads 0 until Initialize has given the material a density.
			get { return m_density.Object == null ? 0.0 : m_density.Object.Value; }
		}

		public string Comment
		{
			get { return m_strComment; }
			set
			{
				m_strComment = value;
				SetModified();
			}
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestUpdate(objNotifier, arg);
			// Only a change of this material's own density variable raises the mass update. Every
			// other notifier stops at the base handling.
			if (objNotifier != null && objNotifier == m_density.Object)
			{
				// bodies made of this material recalculate their mass
				raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Mass));
			}
		}

		#region IReferencable

		// a material is mirrored into the assemblies that use its document
		void IReferencable.MakeReference(LinkedList<Reference> lstRef)
		{
			lstRef.AddLast(new Reference(this));
		}

		bool IReferencable.Referencable
		{
			get { return true; }
		}

		#endregion
	}
}
