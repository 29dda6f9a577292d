using System;
using System.Xml;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a face set of a part (PartSetFace) inside an assembled body; listed as its contact geometry.</summary>
	[Serializable]
	public class ReferencePartSetFace : IXRANEX.Managed.DAFUL.reference.ReferenceSetFace
	{
		public ReferencePartSetFace(PartSetFace setFace)
			: base(setFace)
		{
		}

		/// <summary>Navigator entry of the face set as seen in the assembly.</summary>
		public bool GetGeometryNavigatorInformation(XmlDocument xmlDom, XmlElement xmlEle)
		{
			// An unnamed face set gives no entry; the element is left untouched.
			if (String.IsNullOrEmpty(this.Name))
			{
				return false;
			}
			xmlEle.SetAttribute("name", this.Name);
			xmlEle.SetAttribute("full_name", this.FullName);
			xmlEle.SetAttribute("type", this.GetType().ToString());
			xmlEle.SetAttribute("use_name", "name");
			// Key in hexadecimal, e.g. 26 gives "0x1A".
			xmlEle.SetAttribute("key", "0x" + this.Key.ToUInt64().ToString("X"));
			return true;
		}
	}
}
