using System;

namespace IXRANEX.Managed
{
	/// <summary>Reference to a design frame of a sub-document.</summary>
	[Serializable]
	public class ReferenceDesignFrame : Reference, IDesignFrame
	{
		public ReferenceDesignFrame(DesignFrame frame)
			: base(frame)
		{
		}
	}
}
