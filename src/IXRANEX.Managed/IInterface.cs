namespace IXRANEX.Managed
{
	/// <summary>
	/// An object that can be an interface of a sub-system, bound to another interface when the sub-system is placed.
	/// </summary>
	public interface IInterface
	{
		bool IsInterface { get; set; }

		/// <summary>
		/// InstanceContainer passes the instance transform as matFrom and a new TMatrix as matTo.
		/// </summary>
		void BindInterface(TMatrix matFrom, TMatrix matTo, IInterface itf);
	}
}
