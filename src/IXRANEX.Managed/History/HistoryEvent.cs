/*
 * Base of every undo record. The internal Do* methods give the history manager entry points to
 * each record's protected Undo, Redo, AfterUndo, AfterRedo and Clear, which subclasses override.
 * The static helpers read and write a field or property of any object by its name through
 * reflection, which lets a record such as the simple-value event keep a member name instead of a
 * delegate.
 */
using System;
using System.Reflection;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// One undoable record. The HistoryManager calls Undo/Redo, then AfterUndo/AfterRedo,
	/// and Clear when the record is discarded.
	/// </summary>
	public abstract class HistoryEvent
	{
		public HistoryEvent()
		{
		}

		protected abstract void Undo(HistoryEventArgs args);

		protected abstract void Redo(HistoryEventArgs args);

		protected abstract void Clear(bool bReserveReferenceCount);

		protected virtual void AfterUndo(HistoryEventArgs args)
		{
		}

		protected virtual void AfterRedo(HistoryEventArgs args)
		{
		}

		#region called by HistoryManager
		internal void DoUndo(HistoryEventArgs args)
		{
			Undo(args);
		}

		internal void DoRedo(HistoryEventArgs args)
		{
			Redo(args);
		}

		internal void DoAfterUndo(HistoryEventArgs args)
		{
			AfterUndo(args);
		}

		internal void DoAfterRedo(HistoryEventArgs args)
		{
			AfterRedo(args);
		}

		internal void DoClear(bool bReserveReferenceCount)
		{
			Clear(bReserveReferenceCount);
		}
		#endregion

		#region member access by reflection (fields and properties, private included)
		private static MemberInfo FindMember(object owner, string member)
		{
			// DeclaredOnly with the loop over base types searches each class level on its own.
			// This finds private members declared on base classes. Example: for an owner of type B
			// : A with a private field m_x on A, the search misses on B and then finds m_x on A.
			// On each level a field wins over a property of the same name.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo fi = type.GetField(member, flags);
				if (fi != null)
				{
					return fi;
				}
				PropertyInfo pi = type.GetProperty(member, flags);
				if (pi != null)
				{
					return pi;
				}
			}
			// No level declares the name; the error names the owner's runtime type.
			throw new MissingMemberException(owner.GetType().FullName, member);
		}

		internal static object GetMemberValue(object owner, string member)
		{
			MemberInfo mi = FindMember(owner, member);
			FieldInfo fi = mi as FieldInfo;
			if (fi != null)
			{
				return fi.GetValue(owner);
			}
			// Passing true also returns non-public getters.
			return ((PropertyInfo)mi).GetGetMethod(true).Invoke(owner, null);
		}

		internal static void SetMemberValue(object owner, string member, object value)
		{
			MemberInfo mi = FindMember(owner, member);
			FieldInfo fi = mi as FieldInfo;
			if (fi != null)
			{
				fi.SetValue(owner, value);
			}
			else
			{
				((PropertyInfo)mi).GetSetMethod(true).Invoke(owner, new object[] { value });
			}
		}
		#endregion
	}
}
