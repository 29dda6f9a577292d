using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// The layers of a document: visible objects are on the active layer, hidden ones on the hidden layer.
	/// </summary>
	[Serializable]
	public class LayerManager
	{
		private const string g_strActiveLayerName = "Model";
		private const string g_strHiddenLayerName = "ModelCore";

		private Layer m_activeLayer;
		private Layer m_hiddenLayer;

		public LayerManager()
		{
			m_activeLayer = new Layer(g_strActiveLayerName);
			m_hiddenLayer = new Layer(g_strHiddenLayerName);
		}

		public static string GetDefaultHiddenLayerName()
		{
			return g_strHiddenLayerName;
		}

		public Layer ActiveLayer
		{
			get { return m_activeLayer; }
		}

		public Layer HiddenLayer
		{
			get { return m_hiddenLayer; }
		}
	}
}
