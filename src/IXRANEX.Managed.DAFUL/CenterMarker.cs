/*
 * A marker that takes its name from a resource string and adds an entry for its parent solid body
 * to its model-navigator XML when children are requested. It also re-enables itself after
 * deserialization. The navigator override runs the Marker version first and adds the body entry
 * only if that succeeded. The public wrapper lets other callers reach the same protected logic.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters;
using IXRANEX.Managed;

namespace IXRANEX.Managed.DAFUL
{
	[Serializable]
	public class CenterMarker : Marker
	{
        static private String g_strCM;                  //重心マーカーコアの名称
        static CenterMarker()
        {
            // Loaded once per type in the static constructor, so every instance created afterwards
            // shares the same name text.
            g_strCM = IXRANEX.Managed.Utility.Resource.GetText("ID_NAME_CenterMarkerCore");
        }
        public CenterMarker()
			:base()
		{
            Name = CMName;
		}

        static private String CMName
        {
            get
            {
                return g_strCM;
            }
        }
        protected override bool GetModelNavigatorInformationImpl(XmlDocument xmlDom, XmlElement xmlEle, bool bHasChild)
        {
            XmlElement caEle = xmlEle;
            if (!base.GetModelNavigatorInformationImpl(xmlDom, caEle, bHasChild))
            {
                return false;
            }
            if (bHasChild)
            {
                // If the parent is not a SolidBody the method still reports success, with only the
                // Marker-level information written.
                SolidBody body = ParentConnectable as SolidBody;      //この親は重心専用ボデイのはず
                if (body == null)
                {
                    return true;
                }
                XmlElement child = xmlDom.CreateElement("EntityInfo");
                ((INavigatorItem)body).GetModelNavigatorInformationBase(xmlDom,child,false);
                caEle.AppendChild(child);
            }
            return true;
        }
        //PoolCache対応のため、UniverseのPartsInformation用にAPIを用意
        public Boolean GetModelNavigatorInformationPub(XmlDocument xmlDom, XmlElement xmlEle, Boolean bHasChild)
        {
            return this.GetModelNavigatorInformationImpl(xmlDom, xmlEle, bHasChild);
        }

		// デシリアライズ後のハンドラ（デシリアライズ後に呼ばれる）
		protected override void OnDeserialization( object sender )
		{
			try
			{
				base.OnDeserialization( sender );
				// A stored false is overwritten with true, so after loading the marker is enabled
				// whatever was saved; exceptions during restoration are only traced, not rethrown.
				if ( ( this as IEnable ).Enabled == false )
				{
					// 旧データでこの値が保存されていないものがあったのでここで設定
					( this as IEnable ).Enabled = true;
				}
			}
			catch ( System.Exception ex )
			{
				System.Diagnostics.Trace.WriteLine( ex.ToString() );
			}
		}
	}
}
