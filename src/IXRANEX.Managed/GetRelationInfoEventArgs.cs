/*
 * Args broadcast to an object's dependants to collect its sub-entities and relations into two
 * lists. Each Add method drops null and duplicates.
 */
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Broadcast to an object's dependants to collect its sub-entities and relations.
	/// </summary>
	[Serializable]
	public class GetRelationInfoEventArgs : LinkEventArgs
	{
		private List<ObjectBase> m_lstSubEntity = new List<ObjectBase>();
		private List<ObjectBase> m_lstRelation = new List<ObjectBase>();

		public GetRelationInfoEventArgs()
			: base(NotifyReason.GetRelationInfo)
		{
		}

		public void AddSubEntityList(ObjectBase ob)
		{
			// Contains is a linear search, so each add costs time in proportion to the list
			// length.
			if (ob != null && !m_lstSubEntity.Contains(ob))
			{
				m_lstSubEntity.Add(ob);
			}
		}

		public void AddRelationList(ObjectBase ob)
		{
			if (ob != null && !m_lstRelation.Contains(ob))
			{
				m_lstRelation.Add(ob);
			}
		}

		public IEnumerable<ObjectBase> SubEntityList
		{
			get { return m_lstSubEntity; }
		}

		/// <summary>
		/// Exposed as a mutable List, so callers adding directly bypass the duplicate check in
		/// AddRelationList.
		/// </summary>
		public List<ObjectBase> RelationList
		{
			get { return m_lstRelation; }
		}
	}
}
