namespace IXRANEX.Managed
{
	/// <summary>
	/// Shared implementation of IReferencable.
	/// </summary>
	public static class IReferencableImpl
	{
		/// <summary>
		/// Draws the prototype of a reference into the canvas of the host.
		/// </summary>
		public static void Instantiate(IReferencable self, Reference reference, Render.Canvas canvas)
		{
			Render.IDraw draw = self as Render.IDraw;
			if (draw != null && canvas != null && self.Visible)
			{
				draw.Draw(canvas);
			}
		}
	}
}
