namespace IXRANEX.Managed.History
{
	/// <summary>
	/// History add-on that collects documents whose simulation configurations changed in an undo/redo step.
	/// </summary>
	public class UpdateSimulationConfigurationAddon : ObjectBaseAddon, IUpdateDocAddOn
	{
	}
}
