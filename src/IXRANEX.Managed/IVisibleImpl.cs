using System;
using System.Runtime.CompilerServices;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Layer storage of visible objects. Entities and references keep their layer themselves (saved with them);
	/// other objects in a weak table. An object without a layer is on the active layer of its document.
	/// </summary>
	public static class IVisibleImpl
	{
		private static readonly ConditionalWeakTable<object, Layer> g_tblLayer = new ConditionalWeakTable<object, Layer>();

		public static void SetLayer(object ob, Layer layer)
		{
			if (ob is SubEntity)
			{
				((SubEntity)ob).m_Layer = layer;
			}
			else if (ob is Reference)
			{
				((Reference)ob).m_Layer = layer;
			}
			else if (ob != null)
			{
				g_tblLayer.Remove(ob);
				if (layer != null)
				{
					g_tblLayer.Add(ob, layer);
				}
			}
		}

		public static Layer GetLayer(object ob)
		{
			Layer layer = null;
			if (ob is SubEntity)
			{
				layer = ((SubEntity)ob).m_Layer;
			}
			else if (ob is Reference)
			{
				layer = ((Reference)ob).m_Layer;
			}
			else if (ob != null)
			{
				g_tblLayer.TryGetValue(ob, out layer);
			}

			if (layer == null && ob is ObjectBase)
			{
				Document3D doc = ((ObjectBase)ob).Document as Document3D;
				if (doc != null && doc.LayerManager != null)
				{
					layer = doc.LayerManager.ActiveLayer;
				}
			}
			return layer;
		}
	}
}
