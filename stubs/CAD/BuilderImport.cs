// Stand-in for the CAD kernel (outside program): the result of importing one body of a CAD file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace IXRANEX.Managed.CAD
{
	/// <summary>
	/// One imported box body. The stand-in's CAD file is text, one body a line:
	/// <c>name sx sy sz x y z [colour…]</c> — sizes, the position of the box's minimum corner, then up to
	/// 6 face colour ids (order -X +X -Y +Y -Z +Z; fewer repeat the last one) and up to 12 edge colour ids
	/// (4 along X, 4 along Y, 4 along Z; order in Body.GetEdgeEnds). Colour 0 means "no colour". Blank lines and lines starting with '#' are skipped.
	/// </summary>
	[Serializable]
	public class BuilderImport
	{
		private string m_strName;
		private double[] m_arSize;
		private double[] m_arPosition;
		private int[] m_arFaceColor;
		private int[] m_arEdgeColor;

		public BuilderImport(string strName, double[] arSize, double[] arPosition, int[] arColor)
		{
			if (arSize[0] < 0.0 || arSize[1] < 0.0 || arSize[2] < 0.0)
			{
				throw new ArgumentException("A box size is negative: " + strName);
			}
			m_strName = strName;
			m_arSize = (double[])arSize.Clone();
			m_arPosition = (double[])arPosition.Clone();
			m_arFaceColor = new int[6];
			m_arEdgeColor = new int[12];
			for (int i = 0; i < 6 && arColor.Length > 0; i++)
			{
				m_arFaceColor[i] = arColor[Math.Min(i, Math.Min(arColor.Length, 6) - 1)];
			}
			for (int i = 0; i < 12 && 6 + i < arColor.Length; i++)
			{
				m_arEdgeColor[i] = arColor[6 + i];
			}
		}

		public string NameAttribute
		{
			get { return m_strName; }
		}

		internal double[] Size
		{
			get { return m_arSize; }
		}

		internal double[] Position
		{
			get { return m_arPosition; }
		}

		internal int[] FaceColors
		{
			get { return m_arFaceColor; }
		}

		internal int[] EdgeColors
		{
			get { return m_arEdgeColor; }
		}

		/// <summary>Reads the bodies of a CAD file (format above).</summary>
		public static BuilderImport[] Read(string strPath)
		{
			List<BuilderImport> lst = new List<BuilderImport>();
			int nLine = 0;
			foreach (string strLine in File.ReadAllLines(strPath))
			{
				nLine++;
				string strText = strLine.Trim();
				if (strText.Length == 0 || strText.StartsWith("#"))
				{
					continue;
				}
				string[] arToken = strText.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (arToken.Length < 7 || arToken.Length > 7 + 18)
				{
					throw new FormatException(string.Format("{0}:{1}: expected 'name sx sy sz x y z [colour…]'", strPath, nLine));
				}
				double[] arValue = new double[6];
				for (int i = 0; i < 6; i++)
				{
					arValue[i] = double.Parse(arToken[1 + i], NumberStyles.Float, CultureInfo.InvariantCulture);
				}
				int[] arColor = new int[arToken.Length - 7];
				for (int i = 0; i < arColor.Length; i++)
				{
					arColor[i] = int.Parse(arToken[7 + i], CultureInfo.InvariantCulture);
				}
				lst.Add(new BuilderImport(arToken[0],
					new double[] { arValue[0], arValue[1], arValue[2] },
					new double[] { arValue[3], arValue[4], arValue[5] },
					arColor));
			}
			return lst.ToArray();
		}
	}
}
