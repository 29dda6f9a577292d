// Stand-in for the renderer (outside program): an object that draws itself into a canvas.

namespace IXRANEX.Managed.Render
{
	public interface IDraw
	{
		void Draw(Canvas canvas);
	}
}
