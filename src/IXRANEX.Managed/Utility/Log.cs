using System;

namespace IXRANEX.Managed.Utility
{
	/// <summary>
	/// Message log of the model layer (written to the trace listeners).
	/// </summary>
	public static class Log
	{
		public static void Trace(string strMessage)
		{
			System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("s") + " " + strMessage);
		}
	}
}
