using System;

namespace IXRANEX.Managed
{
	/// <summary>Point of a frame definition taken from another entity; Marker recognises notifications from it by its type.</summary>
	[Serializable]
	public class PointLink : LinkContainer
	{
	}
}
