/*
 * Owning slot that links one object to its holder. Assigning Object first detaches the old object,
 * then attaches the new one: Attach sets the holder as its container and subscribes the slot to
 * its event core, and Detach undoes both. The new object is then told which document it joined.
 * When the holder is released, the held object is destroyed through ISlot.Release. The TNotify
 * type argument fixes, once per closed generic type, whether the object's updates reach the
 * holder.
 */
using System;
using System.Runtime.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Owning slot: the object it holds belongs to the holder (Owner, Document, destroyed with it).
	/// TNotify = Update: the object's updates (and its destruction) reach the holder.
	/// </summary>
	[Serializable]
	public class Child<T, TNotify> : ILinkSlot, ISlot
	{
		/// <summary>
		/// Computed once for each closed generic type, so every Child&lt;T,
		/// LinkContainer.Update&gt; reports true here and any other TNotify reports false.
		/// </summary>
		private static readonly bool s_bNotifyUpdate = typeof(TNotify) == typeof(LinkContainer.Update);

		private ILinkContainer m_owner;
		private T m_obj;

		public Child(ILinkContainer owner)
		{
			m_owner = owner;
			// The slot registers itself only when the owner is a LinkContainer; other
			// ILinkContainer owners keep no record of it.
			LinkContainer lc = owner as LinkContainer;
			if (lc != null)
			{
				lc.AddSlot(this);
			}
		}

		public Child(ILinkContainer owner, T obj)
			: this(owner)
		{
			Object = obj;
		}

		/// <summary>The owned object; a new one replaces and releases the old one, null detaches.</summary>
		public T Object
		{
			get { return m_obj; }
			set
			{
				// Assigning the object the slot already holds returns early, so that object is not
				// detached and attached again.
				if (ReferenceEquals(m_obj, value))
				{
					return;
				}
				// Detach must run while m_obj still holds the old object, because it unsubscribes
				// and unsets the container of whatever m_obj holds.
				Detach();
				m_obj = value;
				Attach();

				LinkContainer lcNew = m_obj as LinkContainer;
				LinkContainer lcOwner = m_owner as LinkContainer;
				if (lcNew != null && lcOwner != null)
				{
					Document doc = lcOwner.Document;
					// Skipped when the owner is not in a document, or when the new object is the
					// document itself.
					if (doc != null && !ReferenceEquals(doc, lcNew))
					{
						// Document3D.Add tells the object itself; its owned objects are told here
						if (m_owner is Document)
						{
							lcNew.NotifyOwnedAddedToDocument(new AddToDocEventArgs(doc));
						}
						else
						{
							lcNew.NotifyAddedToDocument(new AddToDocEventArgs(doc));
						}
					}
				}
			}
		}

		public static implicit operator T(Child<T, TNotify> child)
		{
			// A null slot converts to default(T) rather than throwing.
			return (child == null) ? default(T) : child.m_obj;
		}

		private void Attach()
		{
			LinkContainer lc = m_obj as LinkContainer;
			if (lc != null)
			{
				lc.SetContainer(m_owner, s_bNotifyUpdate);
			}
			ObjectBase ob = m_obj as ObjectBase;
			if (ob != null && ob.UntypedEventCore != null)
			{
				ob.UntypedEventCore.Subscribe(this);
			}
		}

		private void Detach()
		{
			ObjectBase ob = m_obj as ObjectBase;
			if (ob != null && ob.UntypedEventCore != null)
			{
				ob.UntypedEventCore.Unsubscribe(this);
			}
			LinkContainer lc = m_obj as LinkContainer;
			// The container is cleared only if it still points at this owner, so an object that
			// has since been attached to another holder is left there.
			if (lc != null && ReferenceEquals(((IHeldContainer)lc).HolderContainer, m_owner))
			{
				lc.SetContainer(null, false);
			}
		}

		[OnDeserialized]
		private void OnDeserializedChild(StreamingContext context)
		{
			ObjectBase ob = m_obj as ObjectBase;
			if (ob != null && ob.UntypedEventCore != null)
			{
				ob.UntypedEventCore.Subscribe(this);
			}
		}

		#region ILinkSlot
		ILinkContainer ILinkSlot.Holder
		{
			get { return m_owner; }
		}

		bool ILinkSlot.IsChild
		{
			get { return true; }
		}

		bool ILinkSlot.NotifyUpdate
		{
			get { return s_bNotifyUpdate; }
		}

		int ILinkSlot.DestroyPolicy
		{
			// Update slots report 1 and all other slots report 0.
			get { return s_bNotifyUpdate ? 1 : 0; }
		}

		void ILinkSlot.OnTargetDestroyed()
		{
		}

		void ILinkSlot.Rebind(object target)
		{
		}
		#endregion

		#region ISlot
		/// <summary>The holder is torn down: the owned object goes with it.</summary>
		void ISlot.Release(DestroyEventArgs args)
		{
			// An ObjectBase is destroyed through DestroyCore. Only a held object that is a
			// LinkContainer but not an ObjectBase has its own slots released directly instead.
			ObjectBase ob = m_obj as ObjectBase;
			if (ob != null)
			{
				ob.DestroyCore(args);
				return;
			}
			LinkContainer lc = m_obj as LinkContainer;
			if (lc != null)
			{
				lc.ReleaseSlots(args);
			}
		}

		void ISlot.NotifyAddedToDocument(AddToDocEventArgs args)
		{
			LinkContainer lc = m_obj as LinkContainer;
			if (lc != null)
			{
				lc.NotifyAddedToDocument(args);
			}
		}
		#endregion
	}
}
