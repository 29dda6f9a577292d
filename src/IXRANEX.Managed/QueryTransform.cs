using System;
using System.Collections.Generic;

namespace IXRANEX.Managed
{
	/// <summary>A pending transform asked of a set of objects; any of them may reject it.</summary>
	public class QueryTransform
	{
		private TMatrix m_matT;
		private List<object> m_lstRejecter;

		public QueryTransform(TMatrix matT)
		{
			m_matT = matT;
			m_lstRejecter = new List<object>();
		}

		public TMatrix Transformation
		{
			get { return m_matT; }
		}

		public void Reject(object rejecter)
		{
			if (!m_lstRejecter.Contains(rejecter))
			{
				m_lstRejecter.Add(rejecter);
			}
		}

		public bool CanBeTransformed
		{
			get { return m_lstRejecter.Count == 0; }
		}

		public IEnumerable<object> Rejecters
		{
			get { return m_lstRejecter; }
		}
	}
}
