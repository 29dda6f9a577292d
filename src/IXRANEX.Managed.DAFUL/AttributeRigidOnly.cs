using System;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Marks a body that may only be analysed as rigid (key "RigidOnly").</summary>
	[Serializable]
	public class AttributeRigidOnly : AttributeBase
	{
		public AttributeRigidOnly()
		{
		}
	}
}
