/*
 * Supplies the shared arithmetic for 3-vectors on top of one abstract indexer. X, Y, Z, the axis
 * indexer and every operation read and write through that indexer. Results of + and - are always
 * new Vector objects.
 */
using System;

namespace IXRANEX.Managed
{
	/// <summary>3-vector; a sub-class keeps the values (Vector) or views them in a matrix (rows, positions).</summary>
	[Serializable]
	public abstract class VectorBase
	{
		public abstract double this[uint index] { get; set; }

		public double this[Coordinate axis]
		{
			// The Coordinate's numeric value is used as the index.
			get { return this[(uint)axis]; }
			set { this[(uint)axis] = value; }
		}

		public double X
		{
			get { return this[0u]; }
			set { this[0u] = value; }
		}

		public double Y
		{
			get { return this[1u]; }
			set { this[1u] = value; }
		}

		public double Z
		{
			get { return this[2u]; }
			set { this[2u] = value; }
		}

		public double[] GetArray()
		{
			// Returns a fresh copy; editing it does not change the vector.
			return new double[] { X, Y, Z };
		}

		public double DotProduct(VectorBase vec)
		{
			return X * vec.X + Y * vec.Y + Z * vec.Z;
		}

		public void MakeUnitVector()
		{
			double dLength = Math.Sqrt(DotProduct(this));
			// A zero vector is left unchanged rather than divided by zero. Example: (3, 0, 4) has
			// length 5 and becomes (0.6, 0, 0.8).
			if (dLength > 0.0)
			{
				// On a view subclass, these writes go into the underlying storage.
				X /= dLength;
				Y /= dLength;
				Z /= dLength;
			}
		}

		public static Vector operator +(VectorBase a, VectorBase b)
		{
			return new Vector(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector operator -(VectorBase a, VectorBase b)
		{
			return new Vector(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static bool operator ==(VectorBase a, VectorBase b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			// The comparison is exact with no tolerance, so values differing only by rounding, or
			// any NaN, compare unequal.
			return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		}

		public static bool operator !=(VectorBase a, VectorBase b)
		{
			return !(a == b);
		}
	}
}
