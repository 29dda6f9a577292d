// Stand-in for the CAD kernel (outside program): the small vector geometry the box kernel computes with.
using System;

namespace IXRANEX.Managed.CAD
{
	/// <summary>What VectorBase and TMatrix lack: cross product, length, placing a point, distances (global = T * local).</summary>
	internal static class CadMath
	{
		public static Vector Cross(VectorBase a, VectorBase b)
		{
			return new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static double Length(VectorBase a)
		{
			return Math.Sqrt(a.DotProduct(a));
		}

		public static Vector Unit(VectorBase a)
		{
			Vector unit = new Vector(a);
			unit.MakeUnitVector();
			return unit;
		}

		public static Vector Point(TMatrix mat, VectorBase p)
		{
			return new Vector((mat * new TMatrix(new OMatrix(), p)).Position);
		}

		/// <summary>Inverse of a rigid transform (rotation + translation).</summary>
		public static TMatrix InverseRigid(TMatrix mat)
		{
			OMatrix rotation = new OMatrix(mat.Orientation);
			rotation.TransposeOrientation();
			return new TMatrix(rotation, Point(new TMatrix(rotation, new Vector()), mat.Position) * -1.0);
		}

		#region Distances

		/// <summary>Distance between segments p1-q1 and p2-q2 (closest points of two segments).</summary>
		public static double SegmentSegment(VectorBase p1, VectorBase q1, VectorBase p2, VectorBase q2)
		{
			Vector d1 = q1 - p1;
			Vector d2 = q2 - p2;
			Vector r = p1 - p2;
			double a = d1.DotProduct(d1);
			double e = d2.DotProduct(d2);
			double f = d2.DotProduct(r);
			double s, t;
			if (a <= 0.0 && e <= 0.0)
			{
				return Length(r);
			}
			if (a <= 0.0)
			{
				s = 0.0;
				t = Clamp01(f / e);
			}
			else
			{
				double c = d1.DotProduct(r);
				if (e <= 0.0)
				{
					t = 0.0;
					s = Clamp01(-c / a);
				}
				else
				{
					double b = d1.DotProduct(d2);
					double dDenom = a * e - b * b;
					s = dDenom > 0.0 ? Clamp01((b * f - c * e) / dDenom) : 0.0;
					t = (b * s + f) / e;
					if (t < 0.0)
					{
						t = 0.0;
						s = Clamp01(-c / a);
					}
					else if (t > 1.0)
					{
						t = 1.0;
						s = Clamp01((b - c) / a);
					}
				}
			}
			return Length((p1 + d1 * s) - (p2 + d2 * t));
		}

		/// <summary>Distance between two convex planar polygons (vertices in order).</summary>
		public static double PolygonPolygon(VectorBase[] poly1, VectorBase[] poly2)
		{
			return Math.Min(EdgesToPolygon(poly1, poly2), EdgesToPolygon(poly2, poly1));
		}

		private static double EdgesToPolygon(VectorBase[] poly, VectorBase[] target)
		{
			Vector normal = PolygonNormal(target);
			double dMin = double.MaxValue;
			for (int i = 0; i < poly.Length; i++)
			{
				VectorBase a = poly[i];
				VectorBase b = poly[(i + 1) % poly.Length];
				for (int j = 0; j < target.Length; j++)
				{
					dMin = Math.Min(dMin, SegmentSegment(a, b, target[j], target[(j + 1) % target.Length]));
				}
				// vertex over the interior
				double dA = (a - target[0]).DotProduct(normal);
				if (IsInside(a - normal * dA, target, normal))
				{
					dMin = Math.Min(dMin, Math.Abs(dA));
				}
				// edge piercing the interior
				double dB = (b - target[0]).DotProduct(normal);
				if ((dA < 0.0 && dB > 0.0) || (dA > 0.0 && dB < 0.0))
				{
					if (IsInside(a + (b - a) * (dA / (dA - dB)), target, normal))
					{
						dMin = 0.0;
					}
				}
			}
			return dMin;
		}

		public static Vector PolygonNormal(VectorBase[] poly)
		{
			return Unit(Cross(poly[1] - poly[0], poly[poly.Length - 1] - poly[0]));
		}

		private static bool IsInside(VectorBase x, VectorBase[] poly, VectorBase normal)
		{
			for (int i = 0; i < poly.Length; i++)
			{
				Vector edge = poly[(i + 1) % poly.Length] - poly[i];
				if (Cross(edge, x - poly[i]).DotProduct(normal) < -1e-12 * edge.DotProduct(edge))
				{
					return false;
				}
			}
			return true;
		}

		private static double Clamp01(double v)
		{
			return Math.Max(0.0, Math.Min(1.0, v));
		}

		#endregion
	}
}
