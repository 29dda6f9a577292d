// Stand-in for the CAD kernel (outside program): a topology item (face, edge) of a kernel body.
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IXRANEX.Managed.CAD
{
	/// <summary>
	/// Face or edge of a box body with a colour id, known by its key. XML holds only &lt;Key key="0x…" name="…"/&gt;: read back in the same
	/// session it binds to the live item of that key.
	/// </summary>
	[Serializable]
	public abstract class Topology : ObjectBase, IXmlSerializable
	{
		private Body m_body;
		private int m_nIndex;
		private int m_nColor;
		private string m_strName;

		protected Topology()
		{
		}

		internal Topology(Body body, int nIndex, int nColor)
		{
			m_body = body;
			m_nIndex = nIndex;
			m_nColor = nColor;
		}

		/// <summary>The body this item belongs to.</summary>
		public Body Body
		{
			get { return m_body; }
		}

		internal int Index
		{
			get { return m_nIndex; }
		}

		/// <summary>Colour id (0 = no colour).</summary>
		public int Color
		{
			get { return m_nColor; }
			internal set { m_nColor = value; }
		}

		/// <summary>"Face" or "Edge".</summary>
		protected abstract string KindName { get; }

		/// <summary>Names the item after its body and place, e.g. "Block1.Face3"; bForce renames a named item.</summary>
		public void InitializeTopologyName(bool bForce)
		{
			if (bForce || string.IsNullOrEmpty(m_strName))
			{
				string strBody = (m_body == null || string.IsNullOrEmpty(m_body.NameAttribute)) ? "Body" : m_body.NameAttribute;
				m_strName = strBody + "." + KindName + (m_nIndex + 1).ToString();
			}
		}

		public string GetName()
		{
			InitializeTopologyName(false);
			return m_strName;
		}

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			bool bEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (bEmpty)
			{
				return;
			}
			reader.MoveToContent();
			while (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.LocalName == "Key")
				{
					string strKey = reader.GetAttribute("key");
					Topology live = ObjectBase.GetObjectByKey(new UIntPtr(System.Convert.ToUInt64(strKey, 16))) as Topology;
					if (live != null && live.GetType() == GetType())
					{
						m_body = live.m_body;
						m_nIndex = live.m_nIndex;
						m_nColor = live.m_nColor;
					}
					m_strName = reader.GetAttribute("name");
				}
				reader.Skip();
				reader.MoveToContent();
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Key");
			writer.WriteAttributeString("key", "0x" + Key.ToUInt64().ToString("X"));
			writer.WriteAttributeString("name", GetName());
			writer.WriteEndElement();
		}

		#endregion
	}
}
