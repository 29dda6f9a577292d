using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Feature flags of an object (key "ObjectFeature").
	/// </summary>
	[Serializable]
	public class AttributeObjectFeature : AttributeBase
	{
		private bool m_bCanDelete;

		public AttributeObjectFeature()
		{
		}

		public bool CanDelete
		{
			get { return m_bCanDelete; }
			set
			{
				m_bCanDelete = value;
				SetModified();
			}
		}
	}
}
