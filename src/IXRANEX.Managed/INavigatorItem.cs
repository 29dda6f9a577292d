using System.Xml;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Entry of the model navigator tree: writes its &lt;EntityInfo&gt; XML.
	/// </summary>
	public interface INavigatorItem
	{
		string GetModelNavigatorInformation();
		/// <summary>
		/// The XML goes into xmlEle; bHasChild says whether the item has children.
		/// </summary>
		bool GetModelNavigatorInformationBase(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild);
		bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild);
		string GetModelNavigateorRenameRemoveInfo();
	}
}
