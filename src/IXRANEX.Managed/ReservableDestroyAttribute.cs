using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Marks a link collection whose destroyed targets are dropped and reported to the owner (UpdateAfterReserve).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ReservableDestroyAttribute : Attribute
	{
	}
}
