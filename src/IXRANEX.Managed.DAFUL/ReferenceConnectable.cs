/*
 * Presents a body of an instanced sub-document as a connectable body of this document. Parent type
 * and reference frame come from the wrapped prototype, and its centre is the prototype's centre
 * moved by the reference's full transformation. Dependents are collected through an update event,
 * and navigator XML is built from the reference's own key and names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a body (connectable) of a sub-document: connectors of this document attach to it;
	/// its centre is the prototype's centre placed by the instance.</summary>
	[Serializable]
	public class ReferenceConnectable : Reference, IConnectable, IMarkerParent, IEntityRelation, IHasBody, IBody, INavigatorItem
	{
		public ReferenceConnectable(ObjectBase connectable)
			: base(connectable)
		{
		}

		/// <summary>
		/// Center, ParentType and ReferenceFrameType dereference this, so they require the
		/// prototype to implement IConnectable.
		/// </summary>
		private IConnectable PrototypeConnectable
		{
			get { return this.Prototype as IConnectable; }
		}

		public TMatrix Center
		{
			// The prototype centre is in the sub-document's frame, and the left product places it
			// in this document: a centre at (1,0,0) under an instance shifted by (0,5,0) comes out
			// at (1,5,0).
			get { return this.FullTransformation * this.PrototypeConnectable.Center; }
		}

		public string ConnectableName
		{
			get { return this.Name; }
		}

		public string ConnectableFullName
		{
			get { return this.FullName; }
		}

		public string ConnectablePostfixName
		{
			// Assigned values are discarded; a reference's name and position follow its prototype
			// and instance.
			set { }
		}

		public Vector ConnectablePosition
		{
			set { }
		}

		public ObjectBase ConnectableBody
		{
			// Returns the reference itself, so connectors link to this document's object rather
			// than to the prototype.
			get { return this; }
		}

		public IBody Body
		{
			get { return this; }
		}

		public MarkerParentType ParentType
		{
			get { return this.PrototypeConnectable.ParentType; }
		}

		public MarkerReferenceFrameType ReferenceFrameType
		{
			get { return this.PrototypeConnectable.ReferenceFrameType; }
		}

		/// <summary>Entities of this document that depend on the reference (connectors found through its markers).</summary>
		IEnumerable<ObjectBase> IEntityRelation.GetChildList()
		{
			// Listeners of the update event fill SubEntityList and RelationList. Sub-entities come
			// first and relations are appended only if absent, so an entity reported in both lists
			// appears once.
			GetRelationInfoEventArgs arg = new GetRelationInfoEventArgs();
			this.raise_OnUpdate(this, arg);
			List<ObjectBase> lst = new List<ObjectBase>(arg.SubEntityList);
			foreach (ObjectBase ob in arg.RelationList)
			{
				if (!lst.Contains(ob))
				{
					lst.Add(ob);
				}
			}
			return lst;
		}

		#region INavigatorItem

		/// <summary>Entry of the reference as an entity's (a marker on it shows it under its own entry).</summary>
		public bool GetModelNavigatorInformationBase(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			string strFullName = this.FullName;
			xmlEle.SetAttribute("key", "0x" + this.Key.ToUInt64().ToString("X"));
			// Drops the first character of FullName for the display name; this throws if FullName
			// is empty.
			xmlEle.SetAttribute("name", strFullName.Substring(1));
			xmlEle.SetAttribute("full_name", strFullName);
			xmlEle.SetAttribute("feat_name", this.Name);
			xmlEle.SetAttribute("type", this.GetType().ToString());
			xmlEle.SetAttribute("use_name", "feat_name");
			return true;
		}

		bool INavigatorItem.GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			return this.GetModelNavigatorInformationBase(xmlDom, xmlEle, bHasChild);
		}

		string INavigatorItem.GetModelNavigatorInformation()
		{
			XmlDocument xmlDom = new XmlDocument();
			XmlElement xmlEle = xmlDom.CreateElement("EntityInfo");
			this.GetModelNavigatorInformationBase(xmlDom, xmlEle, false);
			xmlDom.AppendChild(xmlEle);
			return xmlDom.OuterXml;
		}

		string INavigatorItem.GetModelNavigateorRenameRemoveInfo()
		{
			// Rename and remove information is the same single EntityInfo XML as the navigator
			// information.
			return ((INavigatorItem)this).GetModelNavigatorInformation();
		}

		#endregion
	}
}
