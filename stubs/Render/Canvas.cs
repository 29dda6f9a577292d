// Stand-in for the renderer (outside program): a retained display list with named sub-canvases; no window.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace IXRANEX.Managed.Render
{
	/// <summary>Keeps what was drawn (lines, icons, sub-canvases) so a run can read it back.</summary>
	[Serializable]
	public class Canvas : IDisposable
	{
		private List<DrawnLine> m_lstLine = new List<DrawnLine>();
		private List<IconInfo> m_lstIcon = new List<IconInfo>();
		private List<Canvas> m_lstSubCanvas = new List<Canvas>();

		public Canvas()
			: this(string.Empty)
		{
		}

		public Canvas(string strName)
		{
			Name = strName;
		}

		#region Pen and display settings

		public string Name { get; private set; }

		public double LineWeight { get; set; }

		public double TextSize { get; set; }

		public Color Color { get; set; }

		/// <summary>True once the handle was released; what was drawn stays readable.</summary>
		public bool IsDisposed { get; private set; }

		/// <summary>Draws this canvas in front of the others; no window here, so nothing to move.</summary>
		public void DisplayTheFront(double dOffset)
		{
		}

		#endregion

		#region Drawn content

		public List<DrawnLine> Lines
		{
			get { return m_lstLine; }
		}

		public List<IconInfo> Icons
		{
			get { return m_lstIcon; }
		}

		public List<Canvas> SubCanvases
		{
			get { return m_lstSubCanvas; }
		}

		public void DrawLine(VectorBase from, VectorBase to)
		{
			m_lstLine.Add(new DrawnLine(from, to));
		}

		public void DrawIcon(IconInfo info)
		{
			m_lstIcon.Add(info);
		}

		/// <summary>Returns the sub-canvas of that name, made on first use.</summary>
		public Canvas GetSubCanvas(string strName)
		{
			Canvas sub = m_lstSubCanvas.Find(c => c.Name == strName);
			if (sub == null)
			{
				sub = new Canvas(strName);
				m_lstSubCanvas.Add(sub);
			}
			return sub;
		}

		/// <summary>Erases everything drawn here and in the sub-canvases.</summary>
		public void Clear()
		{
			m_lstLine.Clear();
			m_lstIcon.Clear();
			m_lstSubCanvas.Clear();
		}

		#endregion

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}
