using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Links are equal when they point to the same object.
	/// </summary>
	[Serializable]
	public class LinkEqualityComparer : IEqualityComparer<ILink>
	{
		public bool Equals(ILink x, ILink y)
		{
			if (x == null || y == null)
			{
				return ReferenceEquals(x, y);
			}
			return ReferenceEquals(x.LinkedObject, y.LinkedObject);
		}

		public int GetHashCode(ILink link)
		{
			return (link == null || link.LinkedObject == null) ? 0 : RuntimeHelpers.GetHashCode(link.LinkedObject);
		}
	}
}
