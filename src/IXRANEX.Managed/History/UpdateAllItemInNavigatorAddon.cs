namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on that collects documents whose whole model tree must be refreshed after an undo/redo step.
	/// </summary>
	public class UpdateAllItemInNavigatorAddon : ObjectBaseAddon, IUpdateDocAddOn
	{
	}
}
