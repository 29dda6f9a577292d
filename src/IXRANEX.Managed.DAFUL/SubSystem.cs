using System;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Sub-system document placed in an assembly (category "SubSystem").</summary>
	[Serializable]
	public class SubSystem : InstanceContainer
	{
		public SubSystem()
			: base()
		{
		}

		public SubSystem(string strName, Instance instance)
			: base(strName, instance)
		{
		}

		/// <summary>Rebuilds the binding of the sub-system's interfaces after they changed.</summary>
		public void InitInterfaceTable()
		{
			this.BindInterface();
		}
	}
}
