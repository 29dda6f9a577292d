using System;
using System.Xml;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>Reference to a predefined marker (PartMarker) of a part inside an assembled body;
	/// shown in the tree as "PredefinedMarker_name".</summary>
	[Serializable]
	public class ReferencePartMarker : ReferenceMarker
	{
		/// <summary>
		/// Static and writable; a change affects every entry built afterwards.
		/// </summary>
		public static string PredefinedName = "PredefinedMarker";

		public ReferencePartMarker(PartMarker marker)
			: base(marker)
		{
		}

		/// <summary>Navigator entry of the predefined marker (the caller adds display_key).</summary>
		public bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
		{
			INamed prototype = this.Prototype;
			// An unnamed prototype gives no entry, and the element is left untouched.
			if (prototype == null || String.IsNullOrEmpty(prototype.Name))
			{
				return false;
			}
			// For a prototype named "M1", the name is "PredefinedMarker_M1".
			string strName = PredefinedName + "_" + prototype.Name;
			xmlEle.SetAttribute("name", strName);
			INamed owner = (this.OwnerInstance == null) ? null : this.OwnerInstance.Owner as INamed;
			// When the instance owner is named, the full name is prefixed with the owner's full
			// name and the name separator.
			xmlEle.SetAttribute("full_name", owner == null ? strName : owner.FullName + INamedImpl.NameSeperator + strName);
			xmlEle.SetAttribute("type", this.GetType().ToString());
			xmlEle.SetAttribute("use_name", "name");
			xmlEle.SetAttribute("key", "0x" + this.Key.ToUInt64().ToString("X"));
			return true;
		}
	}
}
