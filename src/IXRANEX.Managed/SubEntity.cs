using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Named entity of a document: name and "/"-path, enable flag, layer, attributes,
	/// model-navigator XML and template XML.
	/// </summary>
	[Serializable]
	public class SubEntity : EntityBase, INamed, INavigatorItem, IEnable, IAttributeContainer, IReferencable
	{
		private string m_strName;
		private bool m_bEnabled = true;
		private Child<AttributeCollection, LinkContainer.Update> m_Attributes;
		internal Layer m_Layer;

		public SubEntity()
		{
			m_Attributes = new Child<AttributeCollection, LinkContainer.Update>(this, new AttributeCollection());
		}

		public SubEntity(string strName)
			: this()
		{
			m_strName = strName;
		}

		/// <summary>
		/// Entity made on a native proxy object; it carries the proxy name until it is named.
		/// </summary>
		public SubEntity(string strProxyName, object arg)
			: this(strProxyName)
		{
		}

		#region INamed

		/// <summary>
		/// Setting a new name sends NameChangedEventArgs (old name) to the holders of links to this entity;
		/// when one of them throws, the old name stands.
		/// </summary>
		[XmlIgnore]
		public override string Name
		{
			get { return m_strName; }
			set
			{
				if (m_strName == value)
				{
					return;
				}
				string strOldName = m_strName;
				m_strName = value;
				SetModified();
				try
				{
					raise_OnUpdate(this, new NameChangedEventArgs(strOldName));
				}
				catch
				{
					// a holder refused the name
					m_strName = strOldName;
					throw;
				}
			}
		}

		[XmlIgnore]
		public override string FullName
		{
			get { return INamedImpl.GetFullName(this); }
		}

		[XmlIgnore]
		public override string NonSymmetricName
		{
			get { return INamedImpl.GetNonSymmetricName(this.Name); }
		}

		#endregion

		#region IEnable

		/// <summary>In a document: enabled in its active simulation configuration.</summary>
		[XmlIgnore]
		public virtual bool Enabled
		{
			get
			{
				Document3D doc = Document as Document3D;
				return doc == null ? m_bEnabled : doc.IsEnabled(this);
			}
			set
			{
				Document3D doc = Document as Document3D;
				if (doc != null)
				{
					doc.SetEnable(this, value);
					return;
				}
				m_bEnabled = value;
				SetModified();
			}
		}

		#endregion

		#region IAttributeContainer

		[XmlIgnore]
		public override AttributeCollection Attributes
		{
			get { return m_Attributes.Object; }
		}

		#endregion

		#region Document life

		/// <summary>Called after the entity was added to its document.</summary>
		public virtual void PostAddToDocument()
		{
		}

		/// <summary>Called after the entity was removed from its document.</summary>
		public virtual void PostRemoveFromDocument()
		{
		}

		/// <summary>Called when what the entity is built on became invalid.</summary>
		public virtual void ResetInvalidEntity()
		{
		}

		#endregion

		#region INavigatorItem

		/// <summary>
		/// &lt;EntityInfo&gt; XML of this entity (with children), or null when the entity is not shown.
		/// </summary>
		public string GetModelNavigatorInformation()
		{
			XmlDocument xmlDom = new XmlDocument();
			XmlElement xmlEle = xmlDom.CreateElement("EntityInfo");
			if (!this.GetModelNavigatorInformationImpl(xmlDom, xmlEle, true))
			{
				return null;
			}
			xmlDom.AppendChild(xmlEle);
			return xmlDom.OuterXml;
		}

		/// <summary>
		/// Writes the attributes of this entity's entry: key (hex), name (full name without the leading "/"),
		/// full_name, feat_name (own name), type (full .NET type name), use_name.
		/// </summary>
		public bool GetModelNavigatorInformationBase(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			string strName = this.Name;
			if (string.IsNullOrEmpty(strName))
			{
				return false;
			}
			string strFullName = this.FullName;
			xmlEle.SetAttribute("key", "0x" + this.Key.ToUInt64().ToString("X"));
			xmlEle.SetAttribute("name", strFullName.Substring(1));
			xmlEle.SetAttribute("full_name", strFullName);
			xmlEle.SetAttribute("feat_name", strName);
			xmlEle.SetAttribute("type", this.GetType().ToString());
			xmlEle.SetAttribute("use_name", "feat_name");
			return true;
		}

		bool INavigatorItem.GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			return this.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild);
		}

		protected virtual bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			return this.GetModelNavigatorInformationBase(xmlDom, xmlEle, bHasChild);
		}

		/// <summary>
		/// Entry XML (without children) that identifies this entity when it is renamed or removed.
		/// </summary>
		public string GetModelNavigateorRenameRemoveInfo()
		{
			XmlDocument xmlDom = new XmlDocument();
			XmlElement xmlEle = xmlDom.CreateElement("EntityInfo");
			if (!this.GetModelNavigatorInformationBase(xmlDom, xmlEle, false))
			{
				return null;
			}
			xmlDom.AppendChild(xmlEle);
			return xmlDom.OuterXml;
		}

		#endregion

		#region Template

		/// <summary>
		/// Writes the common part of the template (inside the caller's "Entity" element).
		/// </summary>
		protected virtual void WriteTemplateImpl(XmlWriter writer)
		{
			writer.WriteElementString("Name", this.Name);
		}

		/// <summary>
		/// Reads the common part; the reader is on the "Entity" element and is left on its end.
		/// </summary>
		protected virtual void ReadTemplateImpl(XmlReader reader)
		{
			reader.MoveToContent();
			XmlReader sub = reader.ReadSubtree();
			try
			{
				sub.Read();
				sub.Read();
				while (!sub.EOF)
				{
					if (sub.NodeType == XmlNodeType.Element && sub.Name == "Name")
					{
						this.Name = sub.ReadElementContentAsString();
					}
					else if (sub.NodeType == XmlNodeType.Element)
					{
						sub.Skip();
					}
					else
					{
						sub.Read();
					}
				}
			}
			finally
			{
				sub.Close();
			}
		}

		#endregion

		#region IReferencable

		void IReferencable.Instantiate(Reference reference, Render.Canvas canvas)
		{
			IReferencableImpl.Instantiate(this, reference, canvas);
		}

		void IReferencable.MakeReference(LinkedList<Reference> lstRef)
		{
			// a plain entity is not mirrored into assemblies
		}

		bool IReferencable.Referencable
		{
			get { return false; }
		}

		bool IReferencable.Visible
		{
			get { return false; }
		}

		#endregion
	}
}
