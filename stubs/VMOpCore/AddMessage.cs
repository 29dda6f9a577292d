// Stand-in for the plug-in assembly VMOpCore: its operation posting a message, made by name from the message text.
using System;
using IXRANEX.Managed.Operation;

namespace IXRANEX.Managed.DAFUL.Operation
{
	/// <summary>Posts a message to the user: the host's message window, here the console the start prints to.</summary>
	public class AddMessage : OperationBase
	{
		private string m_strMessage;

		public AddMessage(string strMessage)
		{
			m_strMessage = strMessage;
		}

		public override void Execute()
		{
			Console.WriteLine(m_strMessage);
		}
	}
}
