namespace IXRANEX.Managed
{
	/// <summary>
	/// Named object: own name, "/"-path under the document, name without the symmetric side marker.
	/// </summary>
	public interface INamed
	{
		string Name { get; set; }
		string FullName { get; }
		/// <summary>
		/// InstanceContainer matches interfaces by Name, not by FullName.
		/// </summary>
		string NonSymmetricName { get; }
	}
}
