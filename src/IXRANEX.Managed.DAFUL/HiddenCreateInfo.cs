/*
 * XML-serializable settings, extending DocCreateAnalysisInfo, read from attributes and nested
 * elements: an assembly, user controls with their pages, a view plane and a rotation flag.
 */
using System;
using System.Xml.Serialization;

namespace IXRANEX.Managed.DAFUL
{
	public class HiddenCreateInfo:DocCreateAnalysisInfo
	{
		/// <summary>
		/// 新たに他のアセンブリ上のオブジェクトで、作成時に隠し属性になるものが
		/// 生成された場合にのみ使用する。
		/// </summary>
		[XmlAttribute("assembly")]
		public string Assembly;
		
		/// <summary>
		/// 新たにオブジェクトを作成した時にHiddenにするページの種類。
		/// </summary>
		[XmlArray("UserControlInfo"),XmlArrayItem(typeof(UserControlInfo),ElementName="UserControl")]
        public System.Collections.Generic.List<UserControlInfo> UserControls;
		[XmlAttribute("view_plane")]
		public string ViewPlane;

        [XmlAttribute("is_rotation")]
        public bool IsRotation;
		/// <summary>
		/// Each UserControl element has a type attribute and a Pages array, named after the member,
		/// whose Page items carry user_control, xpath, assembly and text attributes.
		/// </summary>
		public class UserControlInfo
		{
			[XmlAttribute("type")]
			public string Type;
			[XmlArray()]
            public System.Collections.Generic.List<Page> Pages;
		}
		public class Page
		{
			[XmlAttribute("user_control")]
			public string UserControl;

			[XmlAttribute("xpath")]
			public string XPath;

			[XmlAttribute("assembly")]
			public string Assembly;

			[XmlAttribute("text")]
			public string Text;
		}
	}
}
