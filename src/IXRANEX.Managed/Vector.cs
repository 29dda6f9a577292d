/*
 * Stores its three coordinates in its own array, so changes never touch another object's storage.
 */
using System;

namespace IXRANEX.Managed
{
	/// <summary>3-vector that keeps its own values.</summary>
	[Serializable]
	public class Vector : VectorBase
	{
		/// <summary>
		/// A parameterless instance starts as the zero vector.
		/// </summary>
		private double[] m_arValue = new double[3];

		public Vector()
		{
		}

		public Vector(double dX, double dY, double dZ)
		{
			m_arValue = new double[] { dX, dY, dZ };
		}

		public Vector(VectorBase vec)
			: this(vec.X, vec.Y, vec.Z)
		{
		}

		/// <summary>
		/// Copies the first three elements. A shorter array throws, and extra elements are ignored.
		/// </summary>
		public Vector(double[] arValue)
			: this(arValue[0], arValue[1], arValue[2])
		{
		}

		public override double this[uint index]
		{
			// An index above 2 throws from the array.
			get { return m_arValue[index]; }
			set { m_arValue[index] = value; }
		}

		public static Vector operator *(Vector vec, double dScale)
		{
			// The operator is declared on Vector, so a VectorBase operand must first be wrapped in
			// new Vector(vec).
			return new Vector(vec.X * dScale, vec.Y * dScale, vec.Z * dScale);
		}
	}
}
