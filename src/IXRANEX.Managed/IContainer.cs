namespace IXRANEX.Managed
{
	/// <summary>
	/// Object that holds named objects and names new ones.
	/// </summary>
	public interface IContainer
	{
		ObjectBase Find(string strName);
		ObjectBase FindLocal(string strName);
		string GetNewEntityName(string strPrefix);
		string GetNewEntityName(string strPrefix, bool bUseUnderLine, int nNumFigure);
		string GetNewEntityName(string strPrefix, bool bUseUnderLine, int nNumFigure, int nStartIndex);
		string GetUnnamedObjectName(object obUnnamed);
	}
}
