using System;
using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Event hub of one object: the Child/Link slots that point to it.
	/// </summary>
	[Serializable]
	public class ObjectEventCore : IEventProvider
	{
		private ObjectBase m_obj;
		// rebuilt by the slots after deserialization
		[NonSerialized]
		private List<ILinkSlot> m_lstSlots;

		public ObjectEventCore(ObjectBase obj)
		{
			m_obj = obj;
		}

		public object Object
		{
			get { return m_obj; }
		}

		internal void Subscribe(ILinkSlot slot)
		{
			if (m_lstSlots == null)
			{
				m_lstSlots = new List<ILinkSlot>();
			}
			if (!m_lstSlots.Contains(slot))
			{
				m_lstSlots.Add(slot);
			}
		}

		internal void Unsubscribe(ILinkSlot slot)
		{
			if (m_lstSlots != null)
			{
				m_lstSlots.Remove(slot);
			}
		}

		internal ILinkSlot[] GetSlots()
		{
			return (m_lstSlots == null) ? new ILinkSlot[0] : m_lstSlots.ToArray();
		}

		/// <summary>Objects holding links to this object that react to its destruction.</summary>
		public List<ObjectBase> GetInvocationDestroyTargetList()
		{
			List<ObjectBase> lst = new List<ObjectBase>();
			foreach (ILinkSlot slot in GetSlots())
			{
				if (slot.IsChild || slot.DestroyPolicy == 0)
				{
					continue;
				}
				ObjectBase ob = ObjectBase.ResolveObject(slot.Holder);
				if (ob != null && ob != m_obj && !ob.IsDestroyed && !lst.Contains(ob))
				{
					lst.Add(ob);
				}
			}
			return lst;
		}
	}
}
