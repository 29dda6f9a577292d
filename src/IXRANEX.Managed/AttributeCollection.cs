using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// String-keyed attributes of an object. Each attribute is an owned child, so its updates reach the owner.
	/// In XML every entry is written as &lt;Attribute key=".." type=".."&gt; with the value's own XML inside.
	/// </summary>
	[Serializable]
	public class AttributeCollection : LinkContainer, IXmlSerializable
	{
		/// <summary>
		/// Keys use the default string comparer, so they are case-sensitive and a null key throws.
		/// </summary>
		private Dictionary<string, Child<AttributeBase, LinkContainer.Update>> m_dicAttribute = new Dictionary<string, Child<AttributeBase, LinkContainer.Update>>();

		public AttributeCollection()
		{
		}

		public bool ContainsKey(string strKey)
		{
			return m_dicAttribute.ContainsKey(strKey);
		}

		/// <summary>
		/// The attribute of the key; throws KeyNotFoundException when there is none.
		/// </summary>
		public AttributeBase this[string strKey]
		{
			get { return m_dicAttribute[strKey].Object; }
		}

		/// <summary>
		/// Adds an attribute; throws ArgumentException when the key exists.
		/// </summary>
		public void Add(string strKey, AttributeBase attr)
		{
			m_dicAttribute.Add(strKey, new Child<AttributeBase, LinkContainer.Update>(this, attr));
			SetModified();
		}

		public bool Remove(string strKey)
		{
			Child<AttributeBase, LinkContainer.Update> child;
			if (!m_dicAttribute.TryGetValue(strKey, out child))
			{
				return false;
			}
			m_dicAttribute.Remove(strKey);
			// The entry leaves the dictionary before its child link is cleared, and the change is
			// marked only when the key was found.
			child.Object = null;
			SetModified();
			return true;
		}

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (KeyValuePair<string, Child<AttributeBase, LinkContainer.Update>> pair in m_dicAttribute)
			{
				AttributeBase attr = pair.Value.Object;
				if (attr == null)
				{
					continue;
				}
				try
				{
					XmlDocument doc = new XmlDocument();
					XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
					// Mapping the empty prefix to the empty namespace keeps the serializer from
					// adding xmlns:xsi and xmlns:xsd to every value element.
					ns.Add(string.Empty, string.Empty);
					using (XmlWriter docWriter = doc.CreateNavigator().AppendChild())
					{
						new XmlSerializer(attr.GetType()).Serialize(docWriter, attr, ns);
					}

					writer.WriteStartElement("Attribute");
					writer.WriteAttributeString("key", pair.Key);
					// Assembly-qualified so that Type.GetType in ReadXml can resolve the type from
					// any assembly.
					writer.WriteAttributeString("type", attr.GetType().AssemblyQualifiedName);
					doc.DocumentElement.WriteTo(writer);
					writer.WriteEndElement();
				}
				catch (Exception ex)
				{
					// values that XmlSerializer cannot write (e.g. dictionaries) travel only in binary files
					Trace.WriteLine(ex.ToString());
				}
			}
		}

		public void ReadXml(XmlReader reader)
		{
			m_dicAttribute.Clear();

			reader.MoveToContent();
			// A self-closed element has no end tag, so ReadStartElement and ReadEndElement cannot
			// be used on it.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}
			reader.ReadStartElement();
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				string strKey = reader.GetAttribute("key");
				Type type = Type.GetType(reader.GetAttribute("type") ?? string.Empty);
				// Unknown elements, a missing key, a type that does not resolve or is not an
				// AttributeBase, and an empty entry are skipped whole, so one bad entry does not
				// stop the rest.
				if (reader.Name != "Attribute" || strKey == null || type == null || !typeof(AttributeBase).IsAssignableFrom(type) || reader.IsEmptyElement)
				{
					reader.Skip();
					continue;
				}
				reader.ReadStartElement();
				reader.MoveToContent();
				AttributeBase attr = new XmlSerializer(type).Deserialize(reader) as AttributeBase;
				// With a repeated key the first entry wins; the later value is read and dropped.
				if (attr != null && !m_dicAttribute.ContainsKey(strKey))
				{
					m_dicAttribute.Add(strKey, new Child<AttributeBase, LinkContainer.Update>(this, attr));
				}
				reader.MoveToContent();
				reader.ReadEndElement();
			}
			reader.ReadEndElement();
		}

		#endregion
	}
}
