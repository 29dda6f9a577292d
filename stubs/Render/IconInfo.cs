// Stand-in for the renderer (outside program): an icon to draw at one or more frames, pickable by the object key.
using System;

namespace IXRANEX.Managed.Render
{
	[Serializable]
	public class IconInfo
	{
		/// <summary>Full type name of the drawn object (selects the icon).</summary>
		public string Type { get; set; }

		/// <summary>One frame per icon part (e.g. base and action marker).</summary>
		public TMatrix[] Transforms { get; set; }

		/// <summary>"0x…" hex key of the drawn object.</summary>
		public string Key { get; set; }
	}
}
