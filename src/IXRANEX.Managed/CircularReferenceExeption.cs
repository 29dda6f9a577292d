using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Thrown when a link would close a reference cycle.
	/// </summary>
	[Serializable]
	public class CircularReferenceExeption : System.Exception
	{
	}
}
