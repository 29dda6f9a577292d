using System.Xml;

namespace IXRANEX.Managed
{
	/// <summary>
	/// Helpers of the template XML: a Variable is written as &lt;name&gt;expression&lt;/name&gt;.
	/// </summary>
	public static class ITemplateObjectImpl
	{
		public static void WriteVariable(string strElement, Variable var, XmlWriter writer)
		{
			WriteVariable(strElement, var, writer, true);
		}

		/// <summary>
		/// bExpression: write the expression of the variable; otherwise its current value.
		/// </summary>
		public static void WriteVariable(string strElement, Variable var, XmlWriter writer, bool bExpression)
		{
			string strText = string.Empty;
			if (var != null)
			{
				strText = bExpression ? var.String : var.Value.ToString();
			}
			writer.WriteElementString(strElement, strText);
		}

		/// <summary>
		/// Reads &lt;strElement&gt; at or after the reader's position into the given variable; leaves the
		/// reader on the next content node (the following element or the parent's end).
		/// </summary>
		public static void ReadVariable(string strElement, Variable target, XmlReader reader)
		{
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.Name != strElement)
			{
				if (!reader.ReadToNextSibling(strElement))
				{
					return;
				}
			}
			string strText = reader.ReadElementContentAsString();
			reader.MoveToContent();
			if (target != null && !string.IsNullOrEmpty(strText))
			{
				target.String = strText;
			}
		}
	}
}
