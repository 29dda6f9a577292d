using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Parameters of a new document, given by its creator to OnPostMakeDocument.
	/// </summary>
	[Serializable]
	public class DocCreateInfo
	{
		public DocCreateInfo()
		{
		}
	}
}
