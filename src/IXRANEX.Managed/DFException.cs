using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Error in DAFUL model data entered by the user.
	/// </summary>
	[Serializable]
	public class DFException : System.Exception
	{
		public DFException(string message)
			: base(message)
		{
		}
	}
}
