namespace IXRANEX.Managed
{
	/// <summary>
	/// Slot (Child or Link) as seen by its target's event core.
	/// </summary>
	internal interface ILinkSlot
	{
		/// <summary>
		/// Holder receives the notifications; DestroyPolicy picks which of its methods gets called.
		/// </summary>
		ILinkContainer Holder { get; }
		bool IsChild { get; }
		bool NotifyUpdate { get; }
		// 0: none, 1: LinkRequestUpdate, 2: LinkRequestDestroy
		int DestroyPolicy { get; }
		void OnTargetDestroyed();
		void Rebind(object target);
	}
}
