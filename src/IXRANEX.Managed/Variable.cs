using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IXRANEX.Managed
{
	/// <summary>Parameter given as an expression text that evaluates to a number.</summary>
	[Serializable]
	public class Variable : ObjectBase, IXmlSerializable
	{
		private string m_strExpression = "0";

		public Variable()
		{
		}

		public Variable(string strExpression)
		{
			m_strExpression = strExpression;
		}

		public Variable(double dValue)
		{
			// "R" round-trips, so Value reads back exactly this double, e.g. 0.1 is stored as
			// "0.1".
			m_strExpression = dValue.ToString("R", CultureInfo.InvariantCulture);
		}

		/// <summary>The expression text.</summary>
		public string String
		{
			get { return m_strExpression; }
			set
			{
				string strOld = m_strExpression;
				m_strExpression = value;
				SetModified();
				// the holders re-evaluate (e.g. a changed density recalculates the mass); a refusal keeps the old text
				if (!Expression.g_bSkipUpdate)
				{
					try
					{
						raise_OnUpdate(this, new LinkEventArgs(NotifyReason.Renewal));
					}
					catch
					{
						m_strExpression = strOld;
						throw;
					}
				}
			}
		}

		public double Value
		{
			// Throws FormatException for text that is not a plain number, e.g. "2*a".
			get { return double.Parse(m_strExpression.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture); }
			set { String = value.ToString("R", CultureInfo.InvariantCulture); }
		}

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>Reads the expression text of the current element.</summary>
		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			// Sets the text directly: no SetModified and no update is raised.
			m_strExpression = reader.ReadElementContentAsString();
		}

		/// <summary>Writes the expression text as the content of the current element.</summary>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteString(m_strExpression);
		}

		#endregion
	}
}
