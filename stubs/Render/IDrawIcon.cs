// Stand-in for the renderer (outside program): an object shown as an icon that the host asks to redraw.

namespace IXRANEX.Managed.Render
{
	public interface IDrawIcon
	{
		void ReDraw();

		void ReDrawForHistory();
	}
}
