/*
 * A generic list of Topology objects, each wrapped in a Link whose container is this list, with
 * custom XML persistence. WriteXml emits one Topology element per item and refreshes each item's
 * topology name first. ReadXml reads the whole element back, picks /TopologyList/Topology nodes,
 * deserializes each node's inner XML as T and appends a new link.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using VMLNet;
using VMObjBase;
using IXRANEX.Managed.CAD;

namespace IXRANEX.Managed.DAFUL
{
	[System.SerializableAttribute()]
	public class TopologyList<T> : LinkContainer, IXmlSerializable where T : Topology
	{


		#region Functions
		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			XmlDocument doc = new XmlDocument();
			// A null resolver keeps LoadXml from fetching external entities or DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(reader.ReadOuterXml());

			// This absolute path matches only when the outer element read is named TopologyList.
			XmlNodeList topologyList = doc.SelectNodes("/TopologyList/Topology");
			foreach (XmlNode eachTopology in topologyList)
			{

				Link<T, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> link = new Link<T, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this);
				XmlSerializer ser = new XmlSerializer(typeof(T));
				link.Object = (T)ser.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(eachTopology.InnerXml)));


				// Appends without clearing, so any items already in the list stay ahead of the
				// ones read.
				m_lstLnkTopology.Add(link);
			}
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			foreach (Link<T, Update, Destroy, None> link in m_lstLnkTopology)
			{
				writer.WriteStartElement("Topology");
				// Called before each item is serialized so that the written name is current.
				link.Object.InitializeTopologyName(true);
				XmlSerializer ser = new XmlSerializer(typeof(T));
				ser.Serialize(writer, link.Object);
				writer.WriteEndElement();
			}
		}

		#endregion

		#region Constructors
		
		public TopologyList() :
			base()
		{
			m_lstLnkTopology = new List<Link<T, Update, Destroy, None>>();
		}

		public TopologyList(SubEntity objParent):
			base(objParent)
		{
			m_lstLnkTopology = new List<Link<T, Update, Destroy, None>>();
		}

		#region LinkRequestUpdate
		override public void LinkRequestUpdate(Object objNotifier, LinkEventArgs arg)
		{
			base.LinkRequestUpdate(objNotifier, arg);

			// Only RENAMED notifications are passed on to the owner, after base handling; when
			// there is no owner the forward is skipped.
			if (NotifyReason.RENAMED == arg.Reason && null != Owner)
			{
				Owner.LinkRequestUpdate(objNotifier, arg);
			}
		}
		#endregion

		#endregion

		#region Properties

		[XmlArray("TopologyList"), XmlArrayItem("Topology")]
		public List<Link<T, Update, Destroy, None>> LstLnkTopology
		{
			get { return this.m_lstLnkTopology; }
			// Replaces the backing list without clearing the old links, unlike Clear.
			set { this.m_lstLnkTopology = value; }
		}

		#endregion
		
		public T this[int nIndex]
		{
			get
			{
				if (-1 < nIndex && nIndex < m_lstLnkTopology.Count)
				{
					return m_lstLnkTopology[nIndex].Object;
				}
				throw new IndexOutOfRangeException();
			}
            // Index Count appends a new link, so with Count 3, this[3] = x adds an item and
            // this[4] throws.
            set
            {
				if (-1 < nIndex && nIndex < m_lstLnkTopology.Count)
				{
					m_lstLnkTopology[nIndex].Object = value;
				}
				else if (nIndex == m_lstLnkTopology.Count)
				{
					// Add;
					Link<T, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> link = new Link<T, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this);
					link.Object = value;

					m_lstLnkTopology.Add(link);
				}
				else
				{
					throw new System.Exception();
				}
			}
		}

		public int Count
		{
			get
			{
				return m_lstLnkTopology.Count;
			}
		}

		public void Add(T item)
		{
			// Adds through the indexer's append case.
			this[m_lstLnkTopology.Count] = item;
		}

		/// <summary>Removes the link to the item; every link to it when bAll is true, else the first one.</summary>
		public void Remove(T item, bool bAll)
		{
			for (int i = 0; i < m_lstLnkTopology.Count; i++)
			{
				if (m_lstLnkTopology[i].Object == item)
				{
					m_lstLnkTopology[i].Object = null;
					// Decrementing i re-checks the slot that the next item shifted into: [a,b,a]
					// with Remove(a, true) becomes [b,a] and then [b].
					m_lstLnkTopology.RemoveAt(i--);
					if (!bAll)
					{
						return;
					}
				}
			}
		}

		public void Clear()
		{
			foreach (Link<T, Update, Destroy, None> each in m_lstLnkTopology)
			{
				// Each link's object is cleared before its link is dropped, the same order Remove
				// uses.
				each.Object = null;
			}

			m_lstLnkTopology.Clear();
		}

		#region MemberVariables
		private List<Link<T, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>> m_lstLnkTopology;

		#endregion
	}
}
