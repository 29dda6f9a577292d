/*
 * A value pair of base and action objects. The constructor swaps the roles when asked. Equality
 * compares both slots by reference equality of ObjectBase, so order matters.
 */
using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>A base/action pair of objects a multi-object connection is made between (swap exchanges the roles).</summary>
	public struct MultiObjectTarget
	{
		private ObjectBase m_obBase;
		private ObjectBase m_obAction;

		public MultiObjectTarget(ObjectBase obBase, ObjectBase obAction, bool bSwap)
		{
			// Example: (A, B, true) gives Base B and Action A, which equals (B, A, false).
			m_obBase = bSwap ? obAction : obBase;
			m_obAction = bSwap ? obBase : obAction;
		}

		public ObjectBase BaseObject
		{
			get { return m_obBase; }
		}

		public ObjectBase ActionObject
		{
			get { return m_obAction; }
		}

		public static bool operator ==(MultiObjectTarget a, MultiObjectTarget b)
		{
			return a.m_obBase == b.m_obBase && a.m_obAction == b.m_obAction;
		}

		public static bool operator !=(MultiObjectTarget a, MultiObjectTarget b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is MultiObjectTarget && this == (MultiObjectTarget)obj;
		}

		public override int GetHashCode()
		{
			// XOR makes (A,B) and (B,A) hash alike even though they are unequal; that is harmless
			// for hashing. A null slot counts as 0.
			return (m_obBase == null ? 0 : m_obBase.GetHashCode()) ^ (m_obAction == null ? 0 : m_obAction.GetHashCode());
		}
	}
}
