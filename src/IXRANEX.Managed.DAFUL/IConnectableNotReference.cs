namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Connectable that is not a Reference of another document.</summary>
	public interface IConnectableNotReference
	{
	}
}
