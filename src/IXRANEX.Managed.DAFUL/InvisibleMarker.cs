/*
 * A marker that takes its name from the reference-marker resource, draws nothing on the canvas and
 * adds no model-navigator XML.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	/// <summary>
	/// 目には見えないが、プログラム的には何かやらねばならない場合に使うマーカー
	/// </summary>
	[Serializable]
	public class InvisibleMarker : Marker
	{
        static private String g_strRM;                  //基準マーカーコアの名称
        static InvisibleMarker()
        {
            g_strRM  = IXRANEX.Managed.Utility.Resource.GetText("ID_NAME_ReferenceMarkerCore");
        }
        public InvisibleMarker()
			:base()
		{
            Name = RMName;
		}
        static public String RMName
        {
            get
            {
                return g_strRM;
            }
        }

		public override void Draw( Render.Canvas canvas )
		{
			//キャンバスには描かない
		}

        protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
        {
            // Returning true without appending anything lets callers treat the marker as handled
            // while nothing is listed for it.
            return true;
        }
	}
}
