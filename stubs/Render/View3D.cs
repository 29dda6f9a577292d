// Stand-in for the renderer (outside program): the 3D view; only its rendering modes are used.

namespace IXRANEX.Managed.Render
{
	public class View3D
	{
		public enum RenderingMode
		{
			Default
		}
	}
}
