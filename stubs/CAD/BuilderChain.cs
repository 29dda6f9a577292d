// Stand-in for the CAD kernel (outside program): the feature (builder) chain that made a body.
using System;
using System.Collections.Generic;

namespace IXRANEX.Managed.CAD
{
	/// <summary>Builders of a body, oldest first; an imported body holds one BuilderImport.</summary>
	[Serializable]
	public class BuilderChain
	{
		public const string UneditableAttributeName = "Uneditable";

		private Body m_body;
		private List<object> m_lstBuilder = new List<object>();

		internal BuilderChain(Body body, object builder)
		{
			m_body = body;
			m_lstBuilder.Add(builder);
		}

		public bool Contains(Type builderType)
		{
			return m_lstBuilder.Exists(b => builderType.IsInstanceOfType(b));
		}

		/// <summary>Marks the body as not editable by feature operations (attribute "Uneditable" on the body).</summary>
		public void AddUneditableAttribute()
		{
			if (!m_body.Attributes.ContainsKey(UneditableAttributeName))
			{
				m_body.Attributes.Add(UneditableAttributeName, new AttributeValue<bool>(true));
			}
		}

		/// <summary>Puts a re-imported builder in place of the body's import.</summary>
		internal void ReplaceImport(BuilderImport builder)
		{
			int nIndex = m_lstBuilder.FindIndex(b => b is BuilderImport);
			if (nIndex < 0)
			{
				m_lstBuilder.Add(builder);
			}
			else
			{
				m_lstBuilder[nIndex] = builder;
			}
		}
	}
}
