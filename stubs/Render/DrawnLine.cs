// Stand-in for the renderer (outside program): one line kept by a canvas.
using System;

namespace IXRANEX.Managed.Render
{
	[Serializable]
	public class DrawnLine
	{
		public DrawnLine(VectorBase from, VectorBase to)
		{
			From = new Vector(from);
			To = new Vector(to);
		}

		public Vector From { get; private set; }

		public Vector To { get; private set; }
	}
}
