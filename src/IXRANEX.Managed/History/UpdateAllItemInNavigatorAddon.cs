using System;

namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on that collects documents whose whole model tree must be refreshed after an undo/redo step.
	/// </summary>
	public class UpdateAllItemInNavigatorAddon : ObjectBaseAddon, IUpdateDocAddOn
	{
		protected override void Process(object sender, HistoryEventArgs args)
		{
			foreach (UIntPtr key in List)
			{
				Document doc = ObjectBase.GetObjectByKey(key) as Document;
				if (doc != null)
				{
					doc.raise_OnChildUpdatedAll(doc, new DocumentEventArgs(null));
				}
			}
			base.Process(sender, args);
		}
	}
}
