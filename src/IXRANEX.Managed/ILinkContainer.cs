namespace IXRANEX.Managed
{
	/// <summary>
	/// Holder of Child/Link slots: receives the notifications of their targets.
	/// </summary>
	public interface ILinkContainer
	{
		/// <summary>
		/// objNotifier is the changed target; Entity compares it by reference.
		/// </summary>
		void LinkRequestUpdate(object objNotifier, LinkEventArgs arg);
		void LinkRequestDestroy(object objNotifier, LinkEventArgs arg);
	}
}
