/*
 * Stores the interface flag of an object as membership in its document's InterfaceManager.
 * IsInterface and SetInterface both go through GetManager; when no manager is reached, they give
 * false or do nothing.
 */
namespace IXRANEX.Managed
{
	/// <summary>
	/// Default IInterface behaviour: an object is an interface while its document's InterfaceManager holds it.
	/// </summary>
	public static class IInterfaceImpl
	{
		public static bool IsInterface(IInterface itf)
		{
			InterfaceManager mgr = GetManager(itf);
			return mgr != null && mgr.Contains(itf);
		}

		public static void SetInterface(IInterface itf, bool bInterface)
		{
			InterfaceManager mgr = GetManager(itf);
			if (mgr == null)
			{
				return;
			}
			if (bInterface)
			{
				mgr.Add(itf);
			}
			else
			{
				mgr.Remove(itf);
			}
		}

		/// <summary>
		/// Null when itf is not an ObjectBase or its document does not implement IInterfaceSupport.
		/// </summary>
		private static InterfaceManager GetManager(IInterface itf)
		{
			ObjectBase ob = itf as ObjectBase;
			if (ob == null)
			{
				return null;
			}
			IInterfaceSupport support = ob.Document as IInterfaceSupport;
			if (support == null)
			{
				return null;
			}
			return support.Interfaces;
		}
	}
}
