/*
 * Non-owning slot around a target object. Setting Object moves the event subscription from the old
 * target to the new one. The constructor registers the slot with its holder when the holder is a
 * LinkContainer. The tag type parameters are turned, once per closed generic type, into the flags
 * that the ILinkSlot members report.
 */
using System;
using System.Runtime.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Non-owning reference held by a container. TOnUpdate = Update: the target's updates reach the holder;
	/// TOnDestroy = Update/Destroy: the target's destruction reaches the holder as LinkRequestUpdate/LinkRequestDestroy
	/// (reason LinkedObjectRemoving) and the link is cleared. TOnOther is not used for notifications.
	/// </summary>
	[Serializable]
	public class Link<T, TOnUpdate, TOnDestroy, TOnOther> : Linker<T>, ILink, ILinkSlot, ISlot
	{
		private static readonly bool s_bNotifyUpdate = typeof(TOnUpdate) == typeof(LinkContainer.Update);
		/// <summary>
		/// Example: Link&lt;X, None, Destroy, None&gt; gives 2, an Update tag gives 1, and any
		/// other tag gives 0.
		/// </summary>
		private static readonly int s_nDestroyPolicy = (typeof(TOnDestroy) == typeof(LinkContainer.Update)) ? 1 : ((typeof(TOnDestroy) == typeof(LinkContainer.Destroy)) ? 2 : 0);

		private ILinkContainer m_owner;

		public Link(ILinkContainer owner)
		{
			m_owner = owner;
			LinkContainer lc = owner as LinkContainer;
			if (lc != null)
			{
				lc.AddSlot(this);
			}
		}

		public Link(ILinkContainer owner, T obj)
			: this(owner)
		{
			Object = obj;
		}

		public override T Object
		{
			get { return base.Object; }
			set
			{
				T old = base.Object;
				// The same instance returns early, so the subscription is not dropped and taken
				// again.
				if (ReferenceEquals(old, value))
				{
					return;
				}
				// Unsubscribe and Subscribe act on m_obj, so they bracket the assignment: the old
				// target is dropped before it and the new one is taken after.
				Unsubscribe();
				base.Object = value;
				Subscribe();
			}
		}

		public object LinkedObject
		{
			get { return Object; }
		}

		private void Subscribe()
		{
			ObjectBase ob = m_obj as ObjectBase;
			if (ob != null && ob.UntypedEventCore != null)
			{
				ob.UntypedEventCore.Subscribe(this);
			}
		}

		private void Unsubscribe()
		{
			ObjectBase ob = m_obj as ObjectBase;
			if (ob != null && ob.UntypedEventCore != null)
			{
				ob.UntypedEventCore.Unsubscribe(this);
			}
		}

		[OnDeserialized]
		private void OnDeserializedLink(StreamingContext context)
		{
			// Subscribes again to the deserialized target.
			Subscribe();
		}

		#region ILinkSlot
		ILinkContainer ILinkSlot.Holder
		{
			get { return m_owner; }
		}

		bool ILinkSlot.IsChild
		{
			get { return false; }
		}

		bool ILinkSlot.NotifyUpdate
		{
			get { return s_bNotifyUpdate; }
		}

		int ILinkSlot.DestroyPolicy
		{
			get { return s_nDestroyPolicy; }
		}

		void ILinkSlot.OnTargetDestroyed()
		{
			// Writes the field directly instead of the Object setter, so no Unsubscribe runs
			// against the dying target.
			m_obj = default(T);
		}

		void ILinkSlot.Rebind(object target)
		{
			// A target that is not a T clears the link.
			Object = (target is T) ? (T)target : default(T);
		}
		#endregion

		#region ISlot
		void ISlot.Release(DestroyEventArgs args)
		{
			// Releasing only unsubscribes; a link does not destroy its target.
			Unsubscribe();
		}

		void ISlot.NotifyAddedToDocument(AddToDocEventArgs args)
		{
		}
		#endregion
	}
}
