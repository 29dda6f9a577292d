/*
 * Base class for documents that are not displayed. It keeps a canvas, created on first use, for
 * drawing a coordinate icon. Loading data through SetData draws red Z and blue X axes of IconSize
 * at the origin. Creating a document erases all display objects, and the simulation parameters
 * start with one configuration, named from a resource string, that becomes the active one.
 * Clearing the document disposes the canvas, and TargetDocument resolves through TargetDesign,
 * which is null by default.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using IXRANEX.Managed.Render2D;
using IXRANEX.Managed.Render;
using IXRANEX.Managed.Simulation;
using System.Drawing;
using VMD = IXRANEX.Managed.DAFUL;

namespace IXRANEX.Managed.DAFUL
{
    /// <summary>
    /// 説明：ドキュメント（非表示）のベースクラス。
    /// </summary>

    public abstract class HiddenDocument : SubSystemDocument, IHiddenDocument
    {
        /// <summary>
        /// Shared configuration name read once from resources and used by InitializeSimParam.
        /// </summary>
        private static string g_strSimulationConfiguration = Properties.Resources.SIG_SCGeneral;
        #region Data members
        /// <summary>
        /// Created lazily by DrawCoordinateCore and disposed in ClearDocument.
        /// </summary>
        protected Canvas m_canvas;
        #endregion

        #region Constructor
        public HiddenDocument(nuint docCore) : base(docCore) { }

        protected override void ClearDocument()
        {
            base.ClearDocument();

            if (m_canvas != null)
            {
                m_canvas.Dispose();
                m_canvas = null;
            }
        }
        /// <summary>
        /// The new configuration is both added and made active, so the document always starts with
        /// a usable active simulation setting.
        /// </summary>
        protected override void InitializeSimParam()
        {
            Configuration simConfig = new Configuration();
            simConfig.InitializeConfig(SimulationConfigurationName);
            this.AddConfiguration(simConfig);
            this.ActiveSimulationConfiguration = simConfig;
        }
        protected override void OnPostMakeDocumentImpl(DocCreateAnalysisInfo info)
        {
            base.OnPostMakeDocumentImpl(info);

            // 全DisplayObjectの消去
            this.EraseAllDisplayObject();
        }

        public virtual void DrawCoordinate(double dIconSize)
        {
            this.DrawCoordinateCore(new Vector(0, 0, 0), dIconSize);
        }
        /// <summary>
        /// The first call creates the canvas with its line weight and text settings; later calls
        /// clear and redraw it. With size 2 at the origin, Z runs to (0,0,2) with arrowhead lines
        /// from (0.4,0,1.6) and (-0.4,0,1.6), and X runs to (2,0,0) with heads from (1.6,0,0.4) and
        /// (1.6,0,-0.4). Both arrows lie in the XZ plane.
        /// </summary>
        protected void DrawCoordinateCore(VectorBase vecStartPoint, double dIconSize)
        {
            // 原点座標表示
            if (m_canvas == null)
            {
                m_canvas = CreateCanvas();
                m_canvas.LineWeight = 5.0;
                m_canvas.TextSize = 1;
                m_canvas.DisplayTheFront(0.1);
            }
            else
            {
                m_canvas.Clear();
            }
            Vector vecOrigin = new Vector(vecStartPoint);
            Vector vecX = new Vector(new Vector(1, 0, 0) * dIconSize + vecStartPoint);
            Vector vecZ = new Vector(new Vector(0, 0, 1) * dIconSize + vecStartPoint);
            using (Canvas subCanvas = m_canvas.GetSubCanvas("Z"))
            {
                subCanvas.Color = Color.Red;
                subCanvas.DrawLine(vecOrigin, vecZ);
                Vector vecZ1 = new Vector(new Vector(0.2, 0, 0.8) * dIconSize + vecStartPoint);
                Vector vecZ2 = new Vector(new Vector(-0.2, 0, 0.8) * dIconSize + vecStartPoint);
                subCanvas.DrawLine(vecZ1, vecZ);
                subCanvas.DrawLine(vecZ2, vecZ);
            }
            using (Canvas subCanvas = m_canvas.GetSubCanvas("X"))
            {
                subCanvas.Color = Color.Blue;
                subCanvas.DrawLine(vecOrigin, vecX);
                Vector vecX1 = new Vector(new Vector(0.8, 0, 0.2) * dIconSize + vecStartPoint);
                Vector vecX2 = new Vector(new Vector(0.8, 0, -0.2) * dIconSize + vecStartPoint);
                subCanvas.DrawLine(vecX1, vecX);
                subCanvas.DrawLine(vecX2, vecX);
            }
        }

        #endregion

        #region Properties
        [XmlIgnore]
        public virtual IOpenDesigner TargetDesign 
        { 
            get { return null; } 
        }
        [XmlIgnore]
        public virtual Document TargetDocument 
        { 
            // Returns null unless the target design is IOwned and its document is a Document3D.
            get 
            {
                IOwned ob = this.TargetDesign as IOwned;
                if (ob == null) return null;
                return ob.Document as Document3D;
            }
        }

        void IHiddenDocument.CloseDocument()
        {
            this.CloseDocumentCore();
        }
        protected virtual void CloseDocumentCore()
        {
            // do nothing in default behavior
        }
        public override void SetData(XmlNode reader)
        {
            base.SetData(reader);

            // Redrawn after the base has loaded the data, so the icon uses the loaded IconSize.
            this.DrawCoordinate(IconSize);
        }

        public virtual View3D.RenderingMode RenderingMode
        {
            get { return View3D.RenderingMode.Default; }
        }

        private static string SimulationConfigurationName
        {
            get { return g_strSimulationConfiguration; }
        }
        #endregion

        #region INavigatorItem
        public override ObjectBase FindLocal(string strName)
        {
            // A target design that is INamed and has a matching name takes precedence over the
            // base lookup.
            if (this.TargetDesign is INamed named && named.Name.Equals(strName)) return this.TargetDesign as ObjectBase;
            return base.FindLocal(strName);
        }
        #endregion
    }
}
