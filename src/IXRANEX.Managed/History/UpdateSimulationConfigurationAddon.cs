using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on that collects documents whose simulation configurations changed in an undo/redo step;
	/// their whole model tree is refreshed (the configuration decides what is enabled).
	/// </summary>
	public class UpdateSimulationConfigurationAddon : ObjectBaseAddon, IUpdateDocAddOn
	{
		protected override void Process(object sender, HistoryEventArgs args)
		{
			HistoryManager manager = sender as HistoryManager;
			// Without a manager or a registered navigator add-on, the collected documents are not
			// passed on.
			UpdateAllItemInNavigatorAddon navigator = (manager != null) ? manager.GetAddon(typeof(UpdateAllItemInNavigatorAddon)) as UpdateAllItemInNavigatorAddon : null;
			if (navigator != null)
			{
				// Keys are queued before the navigator runs, so its refresh includes them.
				foreach (UIntPtr key in List)
				{
					navigator.AddEntity(key);
				}
				// the navigator add-on may have run already in this step
				navigator.Run(sender, args);
			}
			base.Process(sender, args);
		}
	}
}
