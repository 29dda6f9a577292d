using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Add-on that a value event asks to refresh an object (the document) after its undo/redo.
	/// </summary>
	public interface IUpdateDocAddOn
	{
		void AddEntity(UIntPtr key);
	}
}
