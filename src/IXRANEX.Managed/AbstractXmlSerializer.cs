using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// XML surrogate for a polymorphic member: writes attribute "type" (assembly-qualified name of the
	/// concrete type) and the object's own XML inside; reads it back by creating that type, which must be a T.
	/// </summary>
	public class AbstractXmlSerializer<T> : IXmlSerializable where T : class
	{
		private T m_Data;

		public AbstractXmlSerializer()
		{
		}

		public AbstractXmlSerializer(T data)
		{
			m_Data = data;
		}

		public T Data
		{
			get { return m_Data; }
		}

		public static implicit operator T(AbstractXmlSerializer<T> serializer)
		{
			return (serializer == null) ? null : serializer.m_Data;
		}

		public static implicit operator AbstractXmlSerializer<T>(T data)
		{
			return new AbstractXmlSerializer<T>(data);
		}

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			string strType = reader.GetAttribute("type");
			// A missing type attribute or an empty element leaves Data null and skips the element,
			// which matches what WriteXml emits for null.
			if (strType == null || reader.IsEmptyElement)
			{
				reader.Skip();
				return;
			}
			reader.ReadStartElement();
			reader.MoveToContent();
			// Throws when the named type cannot be loaded; the check below makes sure no type
			// outside T is ever instantiated.
			Type type = Type.GetType(strType, true);
			if (!typeof(T).IsAssignableFrom(type))
			{
				throw new InvalidCastException(type.FullName + " is not a " + typeof(T).FullName + ".");
			}
			m_Data = (T)new XmlSerializer(type).Deserialize(reader);
			reader.MoveToContent();
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			if (m_Data == null)
			{
				return;
			}
			writer.WriteAttributeString("type", m_Data.GetType().AssemblyQualifiedName);
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// Mapping the empty prefix keeps the xsi/xsd namespace declarations out of the inner
			// XML.
			ns.Add(string.Empty, string.Empty);
			new XmlSerializer(m_Data.GetType()).Serialize(writer, m_Data, ns);
		}

		#endregion
	}
}
