using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that can be mirrored into a host document as a Reference.
	/// </summary>
	public interface IReferencable
	{
		void Instantiate(Reference reference, Render.Canvas canvas);
		void MakeReference(LinkedList<Reference> lstRef);
		/// <summary>
		/// InstanceContainer is referencable but reports itself invisible; its references carry the
		/// display.
		/// </summary>
		bool Referencable { get; }
		bool Visible { get; }
	}
}
