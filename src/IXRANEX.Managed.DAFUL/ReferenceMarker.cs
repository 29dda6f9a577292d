using System;
using IXRANEX.Managed;
using IXRANEX.Managed.DAFUL.Properties;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a marker of a sub-document; usable wherever an IMarker is linked.</summary>
	[Serializable]
	public class ReferenceMarker : Reference, IMarker, IXRANEX.Managed.IArgument, IArgument
	{
		public ReferenceMarker(Marker marker)
			: base(marker)
		{
		}

		private Marker PrototypeMarker
		{
			get { return this.Prototype as Marker; }
		}

		public string ReferenceType
		{
			get { return Resources.SIG_Marker; }
		}

		string IMarker.FullName
		{
			get { return this.FullName; }
		}

		string IMarker.ParentConnectableName
		{
			get
			{
				// Prefers the parent body as seen in this document, through the owner instance.
				// Falls back to the prototype's own parent, and gives an empty string when neither
				// exists.
				INamed parent = this.ParentReference;
				if (parent == null)
				{
					parent = this.PrototypeMarker.ParentConnectable as INamed;
				}
				return parent == null ? String.Empty : parent.Name;
			}
		}

		/// <summary>Key of the reference of the parent body in the same instance (the body as seen in this document).</summary>
		nuint IMarker.ParentKey
		{
			get
			{
				ObjectBase parent = this.ParentReference;
				if (parent != null)
				{
					return parent.Key;
				}
				// No reference found in the instance, so the key of the prototype's parent inside
				// the sub-document is used.
				return ((IMarker)this.PrototypeMarker).ParentKey;
			}
		}

		private ObjectBase ParentReference
		{
			get
			{
				ObjectBase parent = this.PrototypeMarker.ParentConnectable as ObjectBase;
				// Null when the prototype marker has no ObjectBase parent or this reference has no
				// owner instance.
				if (parent == null || this.OwnerInstance == null)
				{
					return null;
				}
				return this.OwnerInstance.FindReferenceWithObject(parent);
			}
		}
	}
}
