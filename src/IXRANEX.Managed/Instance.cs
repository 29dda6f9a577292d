using System;
using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>One placed copy of an Assembly: its placement plus the References it instantiated.
	/// Owned by an InstanceContainer; moving it raises NotifyReason.Transform to the container.</summary>
	[Serializable]
	public class Instance : ObjectBase
	{
		private Child<Assembly, LinkContainer.Update> m_assembly;
		private Child<TransformBase, LinkContainer.Update> m_transf;
		private List<Child<Reference, LinkContainer.Update>> m_lstReference;

		public Instance()
		{
			m_assembly = new Child<Assembly, LinkContainer.Update>(this);
			m_transf = new Child<TransformBase, LinkContainer.Update>(this, new TransformMatrix());
			m_lstReference = new List<Child<Reference, LinkContainer.Update>>();
		}

		public Assembly Assembly
		{
			get { return m_assembly.Object; }
			set
			{
				m_assembly.Object = value;
				SetModified();
			}
		}

		public TransformBase Transformation
		{
			get { return m_transf.Object; }
		}

		public Reference[] References
		{
			get
			{
				List<Reference> lst = new List<Reference>();
				foreach (Child<Reference, LinkContainer.Update> child in m_lstReference)
				{
					if (child.Object != null)
					{
						lst.Add(child.Object);
					}
				}
				return lst.ToArray();
			}
			set
			{
				// release the old ones (the caller destroys those it drops), adopt the new ones
				foreach (Child<Reference, LinkContainer.Update> child in m_lstReference)
				{
					child.Object = null;
				}
				m_lstReference.Clear();
				if (value != null)
				{
					foreach (Reference reference in value)
					{
						if (reference != null)
						{
							m_lstReference.Add(new Child<Reference, LinkContainer.Update>(this, reference));
						}
					}
				}
				SetModified();
			}
		}

		public bool ContainsReference(Reference reference)
		{
			foreach (Child<Reference, LinkContainer.Update> child in m_lstReference)
			{
				if (child.Object == reference)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Reference made from ob (its prototype or its object), or null.</summary>
		public ObjectBase FindReferenceWithObject(ObjectBase ob)
		{
			foreach (Child<Reference, LinkContainer.Update> child in m_lstReference)
			{
				Reference reference = child.Object;
				if (reference != null && (reference.Prototype == ob || reference.Object == ob))
				{
					return reference;
				}
			}
			return null;
		}

		/// <summary>Moves the instance by matT (global = matT * current).</summary>
		public void Transform(TMatrix matT)
		{
			this.Transformation.TransformationMatrix = matT * this.Transformation.TransformationMatrix;
			SetModified();
			raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Transform));
		}

		public override void LinkRequestUpdate(object objNotifier, LinkEventArgs arg)
		{
			if (objNotifier != null && objNotifier == this.Transformation)
			{
				raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Transform));
				return;
			}
			Reference reference = objNotifier as Reference;
			if (reference != null && reference.IsDestroyed)
			{
				// a reference whose prototype was deleted leaves the instance
				m_lstReference.RemoveAll(child => child.Object == reference);
				return;
			}
			base.LinkRequestUpdate(objNotifier, arg);
		}
	}
}
