namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Legacy analysis type of a solid body (old files; now BodyAnalysisType).</summary>
	public enum SolidBodyAnalysisType
	{
		Rigid,
		Nodal,
		Modal
	}
}
