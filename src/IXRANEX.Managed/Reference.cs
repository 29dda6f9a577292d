using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Proxy in a host document for an object (the prototype) of a sub-document, placed by its owning Instance.
	/// Its name is the prototype's path in the sub-document; references of references chain to the real object.
	/// </summary>
	[Serializable]
	public class Reference : ObjectBase, IVisible, INamed
	{
		private Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None> m_lnkPrototype;
		private Child<AttributeCollection, LinkContainer.Update> m_Attributes;
		internal Layer m_Layer;
		[NonSerialized]
		private bool m_bReverseVisible;

		public Reference(ObjectBase prototype)
		{
			m_lnkPrototype = new Link<ObjectBase, LinkContainer.Update, LinkContainer.Destroy, LinkContainer.None>(this, prototype);
			m_Attributes = new Child<AttributeCollection, LinkContainer.Update>(this, new AttributeCollection());
		}

		/// <summary>The object this reference stands for (may itself be a Reference).</summary>
		public ObjectBase Prototype
		{
			get { return m_lnkPrototype.Object; }
		}

		/// <summary>The real object at the end of the reference chain.</summary>
		public ObjectBase Object
		{
			get
			{
				ObjectBase ob = this.Prototype;
				while (ob is Reference)
				{
					ob = ((Reference)ob).Prototype;
				}
				return ob;
			}
		}

		/// <summary>The instance that placed this reference.</summary>
		public Instance OwnerInstance
		{
			get { return this.Owner as Instance; }
		}

		/// <summary>Placement of the prototype in this document: the instance transforms down the chain.</summary>
		public TMatrix FullTransformation
		{
			get
			{
				TMatrix mat = new TMatrix();
				Instance instance = this.OwnerInstance;
				if (instance != null && instance.Transformation != null)
				{
					mat = instance.Transformation.TransformationMatrix;
				}
				Reference inner = this.Prototype as Reference;
				if (inner != null)
				{
					mat = mat * inner.FullTransformation;
				}
				return mat;
			}
		}

		#region INamed

		public override string Name
		{
			get
			{
				ObjectBase prototype = this.Prototype;
				return (prototype == null) ? null : INamedImpl.GetFullName(prototype).Substring(1);
			}
		}

		public override string FullName
		{
			get { return INamedImpl.GetFullName(this); }
		}

		public override string NonSymmetricName
		{
			get { return INamedImpl.GetNonSymmetricName(this.Name); }
		}

		#endregion

		public override AttributeCollection Attributes
		{
			get { return m_Attributes.Object; }
		}

		/// <summary>Adds a reference to this reference (for an assembly that uses this document).</summary>
		public void MakeReference(LinkedList<Reference> lstRef)
		{
			lstRef.AddLast(new Reference(this));
		}

		#region IVisible

		/// <summary>
		/// While set, Layer gives the reference's own layer; otherwise a reference without own layer
		/// follows its object: hidden there means hidden here.
		/// </summary>
		public bool ReverseVisible
		{
			set { m_bReverseVisible = value; }
		}

		public Layer Layer
		{
			get
			{
				if (!m_bReverseVisible && m_Layer == null)
				{
					IVisible visible = this.Object as IVisible;
					Document3D doc = this.Document as Document3D;
					if (visible != null && doc != null && visible.Layer != null &&
						visible.Layer.Name == LayerManager.GetDefaultHiddenLayerName())
					{
						return doc.LayerManager.HiddenLayer;
					}
				}
				return IVisibleImpl.GetLayer(this);
			}
			set { IVisibleImpl.SetLayer(this, value); }
		}

		bool IVisible.FaceVisible
		{
			get { return false; }
		}

		#endregion
	}
}
