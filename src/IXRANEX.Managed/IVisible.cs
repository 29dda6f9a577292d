namespace IXRANEX.Managed
{
	/// <summary>
	/// Object drawn on a layer (the hidden layer hides it).
	/// </summary>
	public interface IVisible
	{
		Layer Layer { get; set; }
		bool FaceVisible { get; }
	}
}
