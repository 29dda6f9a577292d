using System;
using System.Globalization;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Naming of new objects in a container: prefix + first free number.
	/// </summary>
	public static class ContainerImpl
	{
		public static string GetNewEntityName(IContainer container, string strPrefix)
		{
			return GetNewEntityName(container, strPrefix, false, 0, 1);
		}

		public static string GetNewEntityName(IContainer container, string strPrefix, bool bUseUnderLine, int nNumFigure)
		{
			return GetNewEntityName(container, strPrefix, bUseUnderLine, nNumFigure, 1);
		}

		/// <summary>prefix[_]N with N ≥ nStartIndex written with at least nNumFigure digits, not yet used in the container.</summary>
		public static string GetNewEntityName(IContainer container, string strPrefix, bool bUseUnderLine, int nNumFigure, int nStartIndex)
		{
			string strFormat = (nNumFigure > 0) ? ("D" + nNumFigure.ToString(CultureInfo.InvariantCulture)) : "D";
			for (int i = Math.Max(nStartIndex, 0); ; i++)
			{
				string strName = strPrefix + (bUseUnderLine ? "_" : string.Empty) + i.ToString(strFormat, CultureInfo.InvariantCulture);
				if (container.FindLocal(strName) == null)
				{
					return strName;
				}
			}
		}
	}
}
