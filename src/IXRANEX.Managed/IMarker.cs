namespace IXRANEX.Managed
{
	/// <summary>Exported identity of a marker: its full name, the name and key of its parent body.</summary>
	public interface IMarker
	{
		string FullName
		{
			get;
		}
		string ParentConnectableName
		{
			get;
		}
		/// <summary>
		/// Key of the parent body, pointer-sized as nuint.
		/// </summary>
		nuint ParentKey
		{
			get;
		}
		string ReferenceType
		{
			get;
		}
	}
}
