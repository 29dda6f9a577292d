using System;

namespace IXRANEX.Managed
{
	/// <summary>Direction of a frame definition taken from another entity; Marker recognises notifications from it by its type.</summary>
	[Serializable]
	public class DirectionLink : LinkContainer
	{
	}
}
