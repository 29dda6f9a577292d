// Stand-in for the plug-in assembly VMDBeamGroup: its beam group, looked up by name when a document is opened.
using System;

namespace IXRANEX.Managed.DAFUL.Beam
{
	/// <summary>A group of beam bodies (the beam model itself is not part of the stand-in).</summary>
	[Serializable]
	public class BeamGroup : Group
	{
		public BeamGroup()
		{
		}
	}
}
