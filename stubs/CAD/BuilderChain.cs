// Stand-in for the CAD kernel (outside program): the feature (builder) chain that made a body.
using System;

namespace IXRANEX.Managed.CAD
{
	/// <summary>Builders of a body; an imported body's chain is its one BuilderImport.</summary>
	[Serializable]
	public class BuilderChain
	{
		public const string UneditableAttributeName = "Uneditable";

		private Body m_body;
		private BuilderImport m_builder;

		internal BuilderChain(Body body, BuilderImport builder)
		{
			m_body = body;
			m_builder = builder;
		}

		public bool Contains(Type builderType)
		{
			return builderType.IsInstanceOfType(m_builder);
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
			m_builder = builder;
		}
	}
}
