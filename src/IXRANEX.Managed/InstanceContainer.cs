using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXRANEX.Managed.Render;

namespace IXRANEX.Managed
{
	/// <summary>Entity owning one Instance of another document's Assembly (sub-system, assembled part, nodal body):
	/// transforms move the instance; layer, references and names delegate to the instance's References.</summary>
	[Serializable]
	public class InstanceContainer : SubEntity, IEntityRelation, ITransformable, IVisible, IReferencable
	{
		private Child<Instance, LinkContainer.Update> m_instance;

		public InstanceContainer()
			: base()
		{
			// Leaves the slot empty, so Instance is null; the find, layer, reference and child
			// members check for that.
			m_instance = new Child<Instance, LinkContainer.Update>(this);
		}

		public InstanceContainer(string strName, Instance instance)
			: base(strName)
		{
			m_instance = new Child<Instance, LinkContainer.Update>(this, instance);
		}

		public Instance Instance
		{
			get { return m_instance.Object; }
		}

		#region Transform

		/// <summary>Moves the instance by matT.</summary>
		public void Transform(TMatrix matT)
		{
			this.TransformImpl(matT);
		}

		protected virtual void TransformImpl(TMatrix matT)
		{
			this.Instance.Transform(matT);
		}

		void ITransformable.CanBeTransformed(QueryTransform query)
		{
			// an instance can always be moved
		}

		void ITransformable.Transform(TMatrix matT)
		{
			this.Transform(matT);
		}

		/// <summary>Makes every reference of the instance follow the instance placement.</summary>
		public virtual void Redraw()
		{
			foreach (Reference reference in this.Instance.References)
			{
				// The reference itself is the notifier, with reason Transform.
				reference.raise_OnUpdate(reference, new LinkEventArgs(NotifyReason.Transform));
			}
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			// Only a Transform from the instance triggers a redraw, and the notification still
			// reaches the base afterwards.
			if (arg != null && arg.Reason == NotifyReason.Transform && objNotifier is Instance)
			{
				this.Redraw();
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}

		#endregion

		#region Instance life

		/// <summary>True when the instance lost its assembly or the assembly its document: the container must go.</summary>
		public bool IsDestroyContainer()
		{
			// Order matters: each test guards the member access in the next one.
			return this.Instance == null || this.Instance.Assembly == null || this.Instance.Assembly.OriginalDocument == null;
		}

		public virtual void PostOpenDocumentAfterHookEvent()
		{
			if (!this.IsDestroyContainer())
			{
				// The post-open hook is forwarded to the instanced document only while that
				// document still exists.
				this.Instance.Assembly.OriginalDocument.PostOpenDocumentAfterHookEvent();
			}
		}

		/// <summary>Binds each interface of the instanced document to the same-named interface of this document.</summary>
		public void BindInterface()
		{
			if (this.IsDestroyContainer())
			{
				return;
			}
			IInterfaceSupport support = this.Instance.Assembly.OriginalDocument as IInterfaceSupport;
			if (support == null || support.Interfaces == null || support.Interfaces.Interfaces == null || this.Document == null)
			{
				return;
			}
			// The same instance placement serves as matFrom for every interface.
			TMatrix matFrom = this.Instance.Transformation.TransformationMatrix;
			foreach (IInterface itf in support.Interfaces.Interfaces)
			{
				INamed named = itf as INamed;
				// Registry entries that are not named, or not flagged by
				// IInterfaceImpl.IsInterface, are skipped.
				if (named == null || !IInterfaceImpl.IsInterface(itf))
				{
					continue;
				}
				// Looked up by plain name in this document; an interface is never bound to itself.
				IInterface itfHost = this.Document.FindLocal(named.Name) as IInterface;
				if (itfHost != null && itfHost != itf)
				{
					itf.BindInterface(matFrom, new TMatrix(), itfHost);
				}
			}
		}

		#endregion

		#region Find

		public override ObjectBase FindLocal(string strName)
		{
			if (this.Instance != null)
			{
				foreach (Reference reference in this.Instance.References)
				{
					// References are searched before the entity's own children, and the first name
					// match wins.
					if (reference.Name == strName)
					{
						return reference;
					}
				}
			}
			return base.FindLocal(strName);
		}

		#endregion

		#region IVisible

		[XmlIgnore]
		public virtual Layer Layer
		{
			get { return this.GetLayerImpl(); }
			set { this.SetLayerImpl(value); }
		}

		bool IVisible.FaceVisible
		{
			get { return false; }
		}

		/// <summary>Active layer while any reference is on it, else the hidden layer.</summary>
		protected virtual Layer GetLayerImpl()
		{
			Document3D doc = this.Document as Document3D;
			if (doc == null)
			{
				return null;
			}
			// With no instance, the active layer is returned.
			Layer layerActive = doc.LayerManager.ActiveLayer;
			if (this.Instance == null)
			{
				return layerActive;
			}
			foreach (Reference reference in this.Instance.References)
			{
				// One reference on the active layer is enough: with one reference hidden and one
				// active, the result is the active layer.
				if (reference.Layer == layerActive)
				{
					return layerActive;
				}
			}
			// This is also the result when the instance has no references.
			return doc.LayerManager.HiddenLayer;
		}

		protected virtual void SetLayerImpl(Layer layer)
		{
			if (this.Instance == null)
			{
				return;
			}
			foreach (Reference reference in this.Instance.References)
			{
				// Every reference gets the layer; the container keeps no layer of its own.
				reference.Layer = layer;
			}
		}

		#endregion

		#region IReferencable

		void IReferencable.Instantiate(Reference reference, Canvas canvas)
		{
			IReferencableImpl.Instantiate(this, reference, canvas);
		}

		void IReferencable.MakeReference(LinkedList<Reference> lstRef)
		{
			this.MakeReferenceImpl(lstRef);
		}

		bool IReferencable.Referencable
		{
			get { return true; }
		}

		bool IReferencable.Visible
		{
			get { return false; }
		}

		/// <summary>A container is referenced through the references of its instance.</summary>
		protected virtual void MakeReferenceImpl(LinkedList<Reference> lstRef)
		{
			if (this.Instance == null)
			{
				return;
			}
			foreach (Reference reference in this.Instance.References)
			{
				// Each reference adds its own entries to lstRef; the container adds none itself.
				reference.MakeReference(lstRef);
			}
		}

		#endregion

		#region IEntityRelation

		IEnumerable<ObjectBase> IEntityRelation.GetChildList()
		{
			return this.GetChildListImpl();
		}

		/// <summary>The references of the instance.</summary>
		protected virtual IEnumerable<ObjectBase> GetChildListImpl()
		{
			// A new list on each call, so changing it does not change the instance.
			List<ObjectBase> lst = new List<ObjectBase>();
			if (this.Instance != null)
			{
				lst.AddRange(this.Instance.References);
			}
			return lst;
		}

		#endregion
	}
}
