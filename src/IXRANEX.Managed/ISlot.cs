namespace IXRANEX.Managed
{
	/// <summary>
	/// Slot (Child, Link or link collection) as seen by the container that holds it.
	/// </summary>
	internal interface ISlot
	{
		// owner torn down: destroy owned objects, unsubscribe links
		void Release(DestroyEventArgs args);

		// owner added to a document: pass on to owned objects
		void NotifyAddedToDocument(AddToDocEventArgs args);
	}
}
