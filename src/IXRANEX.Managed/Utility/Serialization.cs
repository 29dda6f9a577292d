using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IXRANEX.Managed.Utility
{
	/// <summary>
	/// XML text helpers for the exchange strings of the model.
	/// </summary>
	public static class Serialization
	{
		/// <summary>
		/// Inner XML of the root element of strXml.
		/// </summary>
		public static string GetInnerXml(string strXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(strXml);
			return doc.DocumentElement.InnerXml;
		}

		/// <summary>
		/// Writes an object as one root element named after its runtime type, without XML declaration,
		/// with a plain attribute "type" holding the assembly-qualified type name.
		/// </summary>
		public static class Serializer<T>
		{
			public static string Serialize(T obj)
			{
				Type type = obj.GetType();
				XmlSerializer serializer = new XmlSerializer(type);
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				ns.Add(string.Empty, string.Empty);

				StringWriter sw = new StringWriter();
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
				using (XmlWriter writer = XmlWriter.Create(sw, settings))
				{
					serializer.Serialize(writer, obj, ns);
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(sw.ToString());
				if (!doc.DocumentElement.HasAttribute("type"))
				{
					doc.DocumentElement.SetAttribute("type", type.AssemblyQualifiedName);
				}
				return doc.DocumentElement.OuterXml;
			}
		}
	}
}
