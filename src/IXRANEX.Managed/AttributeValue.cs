/*
 * Attribute that stores one value of type T; assigning Value marks the attribute modified, but
 * giving the value to the constructor does not.
 */
using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Attribute holding one plain value.
	/// </summary>
	[Serializable]
	public class AttributeValue<T> : AttributeBase
	{
		private T m_Value;

		public AttributeValue()
		{
		}

		public AttributeValue(T value)
		{
			m_Value = value;
		}

		public T Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				SetModified();
			}
		}
	}
}
