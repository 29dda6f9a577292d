using System;

namespace IXRANEX.Managed
{
	/// <summary>A unit system: the size of its mass, length and time units in SI (kg, m, s).</summary>
	[Serializable]
	public class Unit : IDisposable
	{
		private double m_dMass;
		private double m_dLength;
		private double m_dTime;

		/// <summary>SI units.</summary>
		public Unit()
			: this(1.0, 1.0, 1.0)
		{
		}

		public Unit(double dMass, double dLength, double dTime)
		{
			m_dMass = dMass;
			m_dLength = dLength;
			m_dTime = dTime;
		}

		/// <summary>Factor that turns a value of dimension strDimension given in the other unit system into this one.</summary>
		public double ConvertTo(Unit other, string strDimension)
		{
			return other.GetScale(strDimension) / GetScale(strDimension);
		}

		/// <summary>Size in SI of the unit of a dimension such as "M", "L^3", "ML^2" or "M/L^3".</summary>
		private double GetScale(string strDimension)
		{
			double dScale = 1.0;
			bool bDenominator = false;
			for (int i = 0; i < strDimension.Length; i++)
			{
				char c = strDimension[i];
				if (c == '/')
				{
					bDenominator = true;
					continue;
				}
				double dBase;
				switch (c)
				{
					case 'M': dBase = m_dMass; break;
					case 'L': dBase = m_dLength; break;
					case 'T': dBase = m_dTime; break;
					default: throw new ArgumentException("Unknown dimension: " + strDimension);
				}
				int nPower = 1;
				if (i + 1 < strDimension.Length && strDimension[i + 1] == '^')
				{
					int nStart = i + 2;
					int nEnd = nStart;
					while (nEnd < strDimension.Length && char.IsDigit(strDimension[nEnd]))
					{
						nEnd++;
					}
					nPower = int.Parse(strDimension.Substring(nStart, nEnd - nStart));
					i = nEnd - 1;
				}
				dScale *= bDenominator ? Math.Pow(dBase, -nPower) : Math.Pow(dBase, nPower);
			}
			return dScale;
		}

		public void Dispose()
		{
		}

		/// <summary>Conversion factors from one unit system into another.</summary>
		[Serializable]
		public class ConvertFactor : IDisposable
		{
			private Unit m_from;
			private Unit m_to;

			public ConvertFactor(Unit from, Unit to)
			{
				m_from = from;
				m_to = to;
			}

			/// <summary>Factor that turns a value of the dimension in the source units into the target units.</summary>
			public double this[string strDimension]
			{
				get { return m_to.ConvertTo(m_from, strDimension); }
			}

			public void Dispose()
			{
			}
		}
	}
}
