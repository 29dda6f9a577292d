using System;
using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Reusable template of a (part or sub-system) document: an Instance placed in another document
	/// mirrors the referencable objects of the original document as References.
	/// </summary>
	[Serializable]
	public abstract class Assembly : ObjectBase
	{
		private Document3D m_docOriginal;

		protected Assembly(Document3D docOriginal)
		{
			m_docOriginal = docOriginal;
		}

		/// <summary>
		/// The document this assembly was made from.
		/// </summary>
		public Document3D OriginalDocument
		{
			get { return m_docOriginal; }
		}

		/// <summary>
		/// One Reference per referencable object of the original document.
		/// </summary>
		public LinkedList<Reference> Instantiate()
		{
			LinkedList<Reference> lstReference = new LinkedList<Reference>();
			Document3D doc = OriginalDocument;
			if (doc == null)
			{
				return lstReference;
			}
			foreach (string strCategory in doc.Categories)
			{
				foreach (ObjectBase ob in doc[strCategory])
				{
					IReferencable referencable = ob as IReferencable;
					if (referencable != null && referencable.Referencable)
					{
						referencable.MakeReference(lstReference);
					}
				}
			}
			return lstReference;
		}
	}
}
