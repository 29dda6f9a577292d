namespace IXRANEX.Managed.Simulation
{
	/// <summary>
	/// Enables/disables entities (per simulation configuration).
	/// </summary>
	public interface IEnableManager
	{
		bool IsEnabled(ObjectBase ob);

		void SetEnable(ObjectBase ob, bool bEnabled);
	}
}
