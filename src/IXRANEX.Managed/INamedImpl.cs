using System;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Name helpers. Full names are "/"-paths of the named owners under the document ("/Body/Marker").
	/// Symmetric names end with "_L" (left) or "_R" (right); the non-symmetric name is the name without it.
	/// </summary>
	public static class INamedImpl
	{
		public const string NameSeperator = "/";

		private const string LeftMarker = "_L";
		private const string RightMarker = "_R";

		/// <summary>
		/// "/"-path of ob: its own name after the names of its owning entities (documents and unnamed holders skipped).
		/// An unnamed ob (a part's CAD body) has the name its owner gives it.
		/// </summary>
		public static string GetFullName(ObjectBase ob)
		{
			string strFullName = NameSeperator + ((string.IsNullOrEmpty(ob.Name) && ob.Owner != null) ? ob.Owner.GetUnnamedObjectName(ob) : ob.Name);
			for (ObjectBase owner = ob.Owner; owner != null; owner = owner.Owner)
			{
				if ((owner is SubEntity || owner is Reference) && !string.IsNullOrEmpty(owner.Name))
				{
					strFullName = NameSeperator + owner.Name + strFullName;
				}
			}
			return strFullName;
		}

		/// <summary>
		/// Path of the owner in a full name ("/A/B" gives "A"; a name without owner gives "").
		/// </summary>
		public static string GetOwnerName(string strFullName)
		{
			string strName = strFullName.TrimStart(NameSeperator[0]);
			int index = strName.LastIndexOf(NameSeperator, StringComparison.Ordinal);
			return (index < 0) ? string.Empty : strName.Substring(0, index);
		}

		/// <summary>
		/// Entity name for an imported CAD body: the last part of its name attribute; null when the
		/// attribute is empty, or when the name is already used in doc and bAllowDuplicate is false.
		/// </summary>
		public static string GetImportedCADBodyName(Document doc, string strNameAttribute, bool bAllowDuplicate)
		{
			if (string.IsNullOrEmpty(strNameAttribute))
			{
				return null;
			}
			string strName = strNameAttribute.TrimEnd(NameSeperator[0]);
			strName = strName.Substring(strName.LastIndexOf(NameSeperator, StringComparison.Ordinal) + 1).Trim();
			if (strName.Length == 0)
			{
				return null;
			}
			if (!bAllowDuplicate && doc != null && doc.FindLocal(strName) != null)
			{
				return null;
			}
			return strName;
		}

		public static SymmetricType GetSymmetricTypeFromName(this string strName)
		{
			if (strName != null && strName.EndsWith(LeftMarker, StringComparison.Ordinal))
			{
				return SymmetricType.Left;
			}
			if (strName != null && strName.EndsWith(RightMarker, StringComparison.Ordinal))
			{
				return SymmetricType.Right;
			}
			return SymmetricType.None;
		}

		public static string GetNonSymmetricName(this string strName)
		{
			if (GetSymmetricTypeFromName(strName) == SymmetricType.None)
			{
				return strName;
			}
			return strName.Substring(0, strName.Length - LeftMarker.Length);
		}

		/// <summary>
		/// The name of the partner on the other side ("A_L" gives "A_R"); a non-symmetric name is returned as it is.
		/// </summary>
		public static string MakeOppositeSymmetricName(this string strName)
		{
			switch (GetSymmetricTypeFromName(strName))
			{
				case SymmetricType.Left:
					return GetNonSymmetricName(strName) + RightMarker;
				case SymmetricType.Right:
					return GetNonSymmetricName(strName) + LeftMarker;
				default:
					return strName;
			}
		}
	}
}
