// Stand-in for the CAD kernel (outside program): the small vector geometry the box kernel computes with.
using System;

namespace IXRANEX.Managed.CAD
{
	/// <summary>3-vectors as double[3]; transforms are TMatrix (global = T * local).</summary>
	internal static class CadMath
	{
		public static double[] Add(double[] a, double[] b)
		{
			return new double[] { a[0] + b[0], a[1] + b[1], a[2] + b[2] };
		}

		public static double[] Sub(double[] a, double[] b)
		{
			return new double[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
		}

		public static double[] Scale(double[] a, double s)
		{
			return new double[] { a[0] * s, a[1] * s, a[2] * s };
		}

		public static double Dot(double[] a, double[] b)
		{
			return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
		}

		public static double[] Cross(double[] a, double[] b)
		{
			return new double[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
		}

		public static double Length(double[] a)
		{
			return Math.Sqrt(Dot(a, a));
		}

		public static double[] Unit(double[] a)
		{
			double dLength = Length(a);
			return dLength > 0.0 ? Scale(a, 1.0 / dLength) : (double[])a.Clone();
		}

		public static double[] Point(TMatrix mat, double[] p)
		{
			double[] r = new double[3];
			for (int i = 0; i < 3; i++)
			{
				r[i] = mat[i, 0] * p[0] + mat[i, 1] * p[1] + mat[i, 2] * p[2] + mat[i, 3];
			}
			return r;
		}

		public static double[] Direction(TMatrix mat, double[] d)
		{
			double[] r = new double[3];
			for (int i = 0; i < 3; i++)
			{
				r[i] = mat[i, 0] * d[0] + mat[i, 1] * d[1] + mat[i, 2] * d[2];
			}
			return r;
		}

		/// <summary>Inverse of a rigid transform (rotation + translation).</summary>
		public static TMatrix InverseRigid(TMatrix mat)
		{
			TMatrix inv = new TMatrix();
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					inv[i, j] = mat[j, i];
				}
			}
			for (int i = 0; i < 3; i++)
			{
				inv[i, 3] = -(inv[i, 0] * mat[0, 3] + inv[i, 1] * mat[1, 3] + inv[i, 2] * mat[2, 3]);
			}
			return inv;
		}

		public static Vector ToVector(double[] a)
		{
			return new Vector(a[0], a[1], a[2]);
		}

		#region Distances

		public static double PointSegment(double[] p, double[] a, double[] b)
		{
			double[] ab = Sub(b, a);
			double dLen2 = Dot(ab, ab);
			double t = dLen2 > 0.0 ? Math.Max(0.0, Math.Min(1.0, Dot(Sub(p, a), ab) / dLen2)) : 0.0;
			return Length(Sub(p, Add(a, Scale(ab, t))));
		}

		/// <summary>Distance between segments p1-q1 and p2-q2 (closest points of two segments).</summary>
		public static double SegmentSegment(double[] p1, double[] q1, double[] p2, double[] q2)
		{
			double[] d1 = Sub(q1, p1);
			double[] d2 = Sub(q2, p2);
			double[] r = Sub(p1, p2);
			double a = Dot(d1, d1);
			double e = Dot(d2, d2);
			double f = Dot(d2, r);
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
				double c = Dot(d1, r);
				if (e <= 0.0)
				{
					t = 0.0;
					s = Clamp01(-c / a);
				}
				else
				{
					double b = Dot(d1, d2);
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
			return Length(Sub(Add(p1, Scale(d1, s)), Add(p2, Scale(d2, t))));
		}

		/// <summary>Distance between two convex planar polygons (vertices in order).</summary>
		public static double PolygonPolygon(double[][] poly1, double[][] poly2)
		{
			return Math.Min(EdgesToPolygon(poly1, poly2), EdgesToPolygon(poly2, poly1));
		}

		private static double EdgesToPolygon(double[][] poly, double[][] target)
		{
			double[] normal = PolygonNormal(target);
			double dMin = double.MaxValue;
			for (int i = 0; i < poly.Length; i++)
			{
				double[] a = poly[i];
				double[] b = poly[(i + 1) % poly.Length];
				for (int j = 0; j < target.Length; j++)
				{
					dMin = Math.Min(dMin, SegmentSegment(a, b, target[j], target[(j + 1) % target.Length]));
				}
				// vertex over the interior
				double dA = Dot(Sub(a, target[0]), normal);
				if (IsInside(Sub(a, Scale(normal, dA)), target, normal))
				{
					dMin = Math.Min(dMin, Math.Abs(dA));
				}
				// edge piercing the interior
				double dB = Dot(Sub(b, target[0]), normal);
				if ((dA < 0.0 && dB > 0.0) || (dA > 0.0 && dB < 0.0))
				{
					double[] x = Add(a, Scale(Sub(b, a), dA / (dA - dB)));
					if (IsInside(x, target, normal))
					{
						dMin = 0.0;
					}
				}
			}
			return dMin;
		}

		public static double[] PolygonNormal(double[][] poly)
		{
			return Unit(Cross(Sub(poly[1], poly[0]), Sub(poly[poly.Length - 1], poly[0])));
		}

		private static bool IsInside(double[] x, double[][] poly, double[] normal)
		{
			for (int i = 0; i < poly.Length; i++)
			{
				double[] edge = Sub(poly[(i + 1) % poly.Length], poly[i]);
				if (Dot(Cross(edge, Sub(x, poly[i])), normal) < -1e-12 * Dot(edge, edge))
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
