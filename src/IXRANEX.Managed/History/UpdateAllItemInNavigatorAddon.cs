using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Tells the host, once per undo/redo step, that the whole model tree of a document must be refreshed.
	/// </summary>
	public class UpdateAllItemInNavigatorAddon : ObjectBaseAddon, IUpdateDocAddOn
	{
		/// <summary>
		/// Raised once per collected document (sender = the document).
		/// </summary>
		public event EventHandler Updated;

		protected override void Process(object sender, HistoryEventArgs args)
		{
			foreach (UIntPtr key in List)
			{
				ObjectBase obj = ObjectBase.GetObjectByKey(key);
				if (obj != null && Updated != null)
				{
					Updated(obj, args);
				}
			}
			base.Process(sender, args);
		}
	}
}
