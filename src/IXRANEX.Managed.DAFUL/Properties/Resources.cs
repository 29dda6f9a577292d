/*
 * Fixed signature strings. Each property returns its literal on every call with no resource
 * lookup, so changing a text changes every key or label built from it. The axis letters, signs and
 * other-direction text are separate properties rather than combined strings.
 */
using System;

namespace IXRANEX.Managed.DAFUL.Properties
{
	/// <summary>
	/// Signature strings of the DAFUL model (reference types, default configuration names, gravity directions).
	/// </summary>
	internal static class Resources
	{
		internal static string SIG_SCGeneral { get { return "General"; } }
		internal static string SIG_SCPart { get { return "Part"; } }
		internal static string SIG_X { get { return "X"; } }
		internal static string SIG_Y { get { return "Y"; } }
		internal static string SIG_Z { get { return "Z"; } }
		internal static string SIG_Minus { get { return "-"; } }
		internal static string SIG_Plus { get { return "+"; } }
		internal static string SIG_OtherDirection { get { return "Other"; } }
		internal static string SIG_CURVESET { get { return "CurveSet"; } }
		internal static string SIG_FACESET { get { return "FaceSet"; } }
		internal static string SIG_GROUP { get { return "Group"; } }
		internal static string SIG_Marker { get { return "Marker"; } }
		internal static string SIG_SWTICHABLEBODY { get { return "SwitchableBody"; } }
	}
}
