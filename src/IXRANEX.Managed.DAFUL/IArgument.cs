namespace IXRANEX.Managed.DAFUL
{
	/// <summary>DAFUL argument: an entity that can be passed as a solver argument, identified by its reference type.</summary>
	public interface IArgument
	{
		string ReferenceType
		{
			get;
		}
	}
}
