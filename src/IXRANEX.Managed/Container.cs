using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that holds named objects; finds them by name or "/"-path and names new ones.
	/// </summary>
	[Serializable]
	public abstract class Container : ObjectBase, IContainer
	{
		/// <summary>Finds by "/"-path from this container, or by name here and then upward.</summary>
		public override ObjectBase Find(string strName)
		{
			if (string.IsNullOrEmpty(strName))
			{
				return null;
			}
			if (strName.IndexOf('/') < 0)
			{
				return base.Find(strName);
			}
			string[] arPath = strName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			ObjectBase ob = null;
			for (int i = 0; i < arPath.Length; i++)
			{
				IContainer container = ob as IContainer;
				ob = (i == 0) ? FindLocal(arPath[i]) : (container != null) ? container.FindLocal(arPath[i]) : ob.FindLocal(arPath[i]);
				if (ob == null)
				{
					return null;
				}
			}
			return ob;
		}

		public virtual string GetNewEntityName(string strPrefix)
		{
			return ContainerImpl.GetNewEntityName(this, strPrefix);
		}

		public virtual string GetNewEntityName(string strPrefix, bool bUseUnderLine, int nNumFigure)
		{
			return ContainerImpl.GetNewEntityName(this, strPrefix, bUseUnderLine, nNumFigure);
		}

		public virtual string GetNewEntityName(string strPrefix, bool bUseUnderLine, int nNumFigure, int nStartIndex)
		{
			return ContainerImpl.GetNewEntityName(this, strPrefix, bUseUnderLine, nNumFigure, nStartIndex);
		}
	}
}
