using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Base of the solver parameter classes: knows its owner (a Configuration or an attribute)
	/// and marks it modified when a value is set.
	/// </summary>
	[Serializable]
	public abstract class ParameterBase
	{
		[NonSerialized]
		private LinkContainer m_owner;

		/// <summary>
		/// Owner, set again by the owner after deserialization.
		/// </summary>
		[XmlIgnore]
		public LinkContainer OwnerLinkContainer
		{
			get { return m_owner; }
			set { m_owner = value; }
		}

		/// <summary>
		/// Stores value in field and marks the owner modified.
		/// </summary>
		protected void Set<T>(ref T field, T value)
		{
			field = value;
			if (m_owner != null)
			{
				m_owner.SetModified();
			}
		}
	}
}
