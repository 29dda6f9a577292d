using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Model object: process-wide key, owner tree, link notifications.
	/// </summary>
	[Serializable]
	public abstract class ObjectBase : LinkContainer, IOwned, INamed, IEventProvider
	{
		/// <summary>Key of an object in an old file and the key it has now.</summary>
		[Serializable]
		public class ConvertKey
		{
		}

		#region key registry
		private static readonly Dictionary<ulong, WeakReference> s_dicObjects = new Dictionary<ulong, WeakReference>();
		private static long s_nLastKey;

		[NonSerialized]
		private UIntPtr m_key;

		private void RegisterKey()
		{
			ulong key = (ulong)Interlocked.Increment(ref s_nLastKey);
			m_key = new UIntPtr(key);
			lock (s_dicObjects)
			{
				if ((key & 0xFFF) == 0)
				{
					// drop collected objects now and then
					List<ulong> lstDead = new List<ulong>();
					foreach (KeyValuePair<ulong, WeakReference> pair in s_dicObjects)
					{
						if (!pair.Value.IsAlive)
						{
							lstDead.Add(pair.Key);
						}
					}
					foreach (ulong dead in lstDead)
					{
						s_dicObjects.Remove(dead);
					}
				}
				s_dicObjects[key] = new WeakReference(this);
			}
		}

		/// <summary>Object with the given key while it lives, else null.</summary>
		public static ObjectBase GetObjectByKey(UIntPtr key)
		{
			WeakReference wr;
			lock (s_dicObjects)
			{
				if (!s_dicObjects.TryGetValue(key.ToUInt64(), out wr))
				{
					return null;
				}
			}
			return wr.Target as ObjectBase;
		}

		/// <summary>All live objects, oldest first.</summary>
		internal static List<ObjectBase> GetLiveObjects()
		{
			List<ObjectBase> lst = new List<ObjectBase>();
			lock (s_dicObjects)
			{
				List<ulong> keys = new List<ulong>(s_dicObjects.Keys);
				keys.Sort();
				foreach (ulong key in keys)
				{
					ObjectBase ob = s_dicObjects[key].Target as ObjectBase;
					if (ob != null)
					{
						lst.Add(ob);
					}
				}
			}
			return lst;
		}

		[XmlIgnore]
		public UIntPtr Key
		{
			get { return m_key; }
		}
		#endregion

		private ObjectEventCore m_eventCore;
		private string m_strName;
		[NonSerialized]
		private bool m_bDestroyed;

		protected ObjectBase()
		{
			RegisterKey();
			m_eventCore = CreateEventCore();
		}

		protected virtual ObjectEventCore CreateEventCore()
		{
			return new ObjectEventCore(this);
		}

		[OnDeserialized]
		private void OnDeserializedObjectBase(StreamingContext context)
		{
			// keys are given anew in every process
			RegisterKey();
			if (m_eventCore == null)
			{
				m_eventCore = CreateEventCore();
			}
		}

		#region names
		[XmlIgnore]
		public virtual string Name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		/// <summary>"/"-separated path of names under the document.</summary>
		[XmlIgnore]
		public virtual string FullName
		{
			get
			{
				ObjectBase owner = Owner;
				string strName = Name;
				if (string.IsNullOrEmpty(strName) && owner != null)
				{
					strName = owner.GetUnnamedObjectName(this);
				}
				if (string.IsNullOrEmpty(strName))
				{
					strName = "0x" + Key.ToUInt64().ToString("X");
				}
				// unnamed owners (properties, collections) are not part of the path
				while (owner != null && !(owner is Document) && string.IsNullOrEmpty(owner.Name))
				{
					owner = owner.Owner;
				}
				string strPrefix = (owner == null || owner is Document) ? string.Empty : owner.FullName;
				return strPrefix + "/" + strName;
			}
		}

		[XmlIgnore]
		public virtual string NonSymmetricName
		{
			get
			{
				string strName = Name;
				return (strName == null) ? null : INamedImpl.GetNonSymmetricName(strName);
			}
		}

		/// <summary>Name given to an unnamed object held by this one; empty when this object does not name it.</summary>
		public virtual string GetUnnamedObjectName(object obUnnamed)
		{
			return string.Empty;
		}

		/// <summary>Object of this name held by this object.</summary>
		public virtual ObjectBase FindLocal(string strName)
		{
			return null;
		}

		/// <summary>Object of this name held by this object, else by its owners.</summary>
		public virtual ObjectBase Find(string strName)
		{
			ObjectBase ob = FindLocal(strName);
			if (ob != null)
			{
				return ob;
			}
			ObjectBase owner = Owner;
			return (owner != null) ? owner.Find(strName) : null;
		}
		#endregion

		/// <summary>Nearest owning entity or container (the document for a top-level object).</summary>
		[XmlIgnore]
		public object Container
		{
			get
			{
				for (ObjectBase owner = Owner; owner != null; owner = owner.Owner)
				{
					if (owner is SubEntity || owner is IContainer)
					{
						return owner;
					}
				}
				return null;
			}
		}

		[XmlIgnore]
		public virtual AttributeCollection Attributes
		{
			get { return null; }
		}

		#region events
		[XmlIgnore]
		public ObjectEventCore UntypedEventCore
		{
			get { return m_eventCore; }
		}

		[XmlIgnore]
		public IEventProvider EventCore
		{
			get { return m_eventCore; }
		}

		/// <summary>True once DestroyObject ran.</summary>
		internal bool IsDestroyed
		{
			get { return m_bDestroyed; }
		}

		/// <summary>Tells the holders of update-links to this object.</summary>
		public void raise_OnUpdate(object sender, LinkEventArgs arg)
		{
			foreach (ILinkSlot slot in m_eventCore.GetSlots())
			{
				if (slot.NotifyUpdate)
				{
					slot.Holder.LinkRequestUpdate(sender, arg);
				}
			}

			// a reference is replaced: its links move to the new object
			ChangeRefData crd = sender as ChangeRefData;
			if (crd != null && arg != null && arg.Reason == NotifyReason.DeleteEntity && crd.NewLink != null && crd.NewLink.Object != this)
			{
				foreach (ILinkSlot slot in m_eventCore.GetSlots())
				{
					if (!slot.IsChild)
					{
						slot.Rebind(crd.NewLink.Object);
					}
				}
			}
		}

		/// <summary>Tells the holders of destroy-links to this object (without destroying it).</summary>
		public void raise_OnDestroy(object sender, LinkEventArgs arg)
		{
			foreach (ILinkSlot slot in m_eventCore.GetSlots())
			{
				if (slot.IsChild)
				{
					continue;
				}
				if (slot.DestroyPolicy == 1)
				{
					slot.Holder.LinkRequestUpdate(sender, arg);
				}
				else if (slot.DestroyPolicy == 2)
				{
					slot.Holder.LinkRequestDestroy(sender, arg);
				}
			}
		}

		/// <summary>Objects that must be updated when this one changes (event cores of update-link holders).</summary>
		public virtual List<IEventProvider> GetTargetListForUpdate()
		{
			List<IEventProvider> lst = new List<IEventProvider>();
			foreach (ILinkSlot slot in m_eventCore.GetSlots())
			{
				if (!slot.NotifyUpdate)
				{
					continue;
				}
				ObjectBase ob = ResolveObject(slot.Holder);
				if (ob != null && ob != this && !ob.m_bDestroyed && !lst.Contains(ob.m_eventCore))
				{
					lst.Add(ob.m_eventCore);
				}
			}
			return lst;
		}

		/// <summary>True when update propagation must skip this object.</summary>
		public virtual bool SkipUpdateObjectImpl()
		{
			return m_bDestroyed;
		}
		#endregion

		#region destruction
		/// <summary>Destroys this object: tells its link holders, destroys owned objects, leaves its document.</summary>
		public void DestroyObject()
		{
			DestroyCore(new DestroyEventArgs(DestroyType.Auto));
		}

		internal void DestroyCore(LinkEventArgs arg)
		{
			if (m_bDestroyed)
			{
				return;
			}
			m_bDestroyed = true;

			Document doc = this.Document;
			ObjectBase owner = this.Owner;

			// holders of links to this object
			foreach (ILinkSlot slot in m_eventCore.GetSlots())
			{
				if (slot.IsChild)
				{
					continue;
				}
				try
				{
					// an update-link hears the destruction as an update first, then the destroy request (ObjectDestroy)
					if (slot.DestroyPolicy == 1 || (slot.DestroyPolicy == 2 && slot.NotifyUpdate))
					{
						slot.Holder.LinkRequestUpdate(this, arg);
					}
					if (slot.DestroyPolicy == 2)
					{
						slot.Holder.LinkRequestDestroy(this, slot.NotifyUpdate ? new LinkEventArgs(NotifyReason.ObjectDestroy, arg, this) : arg);
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.ToString());
				}
				slot.OnTargetDestroyed();
				m_eventCore.Unsubscribe(slot);
			}

			// owned objects, own links
			ReleaseSlots((arg as DestroyEventArgs) ?? new DestroyEventArgs(DestroyType.Auto));

			// the owning slot
			foreach (ILinkSlot slot in m_eventCore.GetSlots())
			{
				if (!slot.IsChild || !slot.NotifyUpdate)
				{
					continue;
				}
				ObjectBase holder = ResolveObject(slot.Holder);
				if (holder != null && holder.m_bDestroyed)
				{
					continue;
				}
				try
				{
					slot.Holder.LinkRequestUpdate(this, arg);
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.ToString());
				}
			}

			Document3D doc3D = doc as Document3D;
			if (doc3D != null && owner == doc3D && !doc3D.IsDestroyed)
			{
				doc3D.Remove(this);
			}
		}

		/// <summary>A destroy-linked target died, or (null, null): destroy this object.</summary>
		public override void LinkRequestDestroy(object objNotifier, LinkEventArgs arg)
		{
			if (arg != null && arg.Reason == NotifyReason.ObjectDestroy && arg.InnerEventArgument != null)
			{
				arg = arg.InnerEventArgument;
			}
			DestroyCore(arg ?? new DestroyEventArgs(DestroyType.Auto));
		}
		#endregion

		#region overridables
		public virtual void Initialize(Unit.ConvertFactor factor)
		{
		}

		/// <summary>An update forwarded by a slot; ObjectBase re-raises nothing by itself.</summary>
		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
		}

		/// <summary>This object (or its owner) was added to a document.</summary>
		public virtual void LinkAddedToDocument(object objNotifier, AddToDocEventArgs arg)
		{
		}

		internal override void NotifyAddedToDocument(AddToDocEventArgs args)
		{
			try
			{
				LinkAddedToDocument(args.Document, args);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}
			base.NotifyAddedToDocument(args);
		}

		/// <summary>Re-binds this object after it was read; true when it is usable.</summary>
		public virtual bool FixUp(ObjectBase ob)
		{
			return true;
		}

		/// <summary>Objects of this one that expressions may name.</summary>
		public virtual void GetArgumentList(LinkedList<ObjectBase> lstObj)
		{
			if (this is IArgument)
			{
				lstObj.AddLast(this);
			}
		}

		/// <summary>Called after a reservable link collection of this object dropped a destroyed target.</summary>
		protected virtual void UpdateAfterReserve()
		{
		}

		internal void CallUpdateAfterReserve()
		{
			UpdateAfterReserve();
		}
		#endregion

		/// <summary>Nearest ObjectBase among a holder and its holders.</summary>
		internal static ObjectBase ResolveObject(ILinkContainer holder)
		{
			while (holder != null)
			{
				ObjectBase ob = holder as ObjectBase;
				if (ob != null)
				{
					return ob;
				}
				IHeldContainer held = holder as IHeldContainer;
				holder = (held != null) ? held.HolderContainer : null;
			}
			return null;
		}
	}
}
