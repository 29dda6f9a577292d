// Stand-in for the renderer (outside program): one line kept by a canvas, with the pen it was drawn with.
using System;
using System.Drawing;

namespace IXRANEX.Managed.Render
{
	[Serializable]
	public class DrawnLine
	{
		public DrawnLine(VectorBase from, VectorBase to, Color color, double dLineWeight)
		{
			From = new Vector(from);
			To = new Vector(to);
			Color = color;
			LineWeight = dLineWeight;
		}

		public Vector From { get; private set; }

		public Vector To { get; private set; }

		public Color Color { get; private set; }

		public double LineWeight { get; private set; }
	}
}
