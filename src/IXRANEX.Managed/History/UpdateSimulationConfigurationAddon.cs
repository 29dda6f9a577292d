using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// Tells the host, once per undo/redo step, that the simulation configurations of a document changed.
	/// </summary>
	public class UpdateSimulationConfigurationAddon : ObjectBaseAddon, IUpdateDocAddOn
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
