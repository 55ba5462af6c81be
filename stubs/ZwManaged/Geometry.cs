// Stands in for ZWCAD's .NET API (ZwManaged.dll), namespace ZwSoft.ZwCAD.Geometry:
// points, vectors and 3D transformation matrices.
using System;

namespace ZwSoft.ZwCAD.Geometry
{
	[Serializable]
	public struct Point2d
	{
		/// <summary>
		/// X and Y are writable fields in this stub, whereas the library's Point2d is immutable,
		/// with read-only properties.
		/// </summary>
		public double X, Y;
		public Point2d(double x, double y) { X = x; Y = y; }
		public double GetDistanceTo(Point2d p) => Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y));
		public override string ToString() => Point3d.Format(X) + "," + Point3d.Format(Y);
	}

	[Serializable]
	public struct Vector2d
	{
		public double X, Y;
		public Vector2d(double x, double y) { X = x; Y = y; }
	}

	[Serializable]
	public struct Vector3d
	{
		/// <summary>
		/// These are writable fields here, whereas the library's Vector3d exposes X, Y and Z as
		/// read-only properties.
		/// </summary>
		public double X, Y, Z;
		public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
		public static Vector3d XAxis => new Vector3d(1, 0, 0);
		public static Vector3d YAxis => new Vector3d(0, 1, 0);
		public static Vector3d ZAxis => new Vector3d(0, 0, 1);
		public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
		public Vector3d GetNormal() { double l = Length; return new Vector3d(X / l, Y / l, Z / l); }
		public Vector3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 0).GetAsVector();
		public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
		public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
		public override string ToString() => Point3d.Format(X) + "," + Point3d.Format(Y) + "," + Point3d.Format(Z);
	}

	[Serializable]
	public struct Point3d : IEquatable<Point3d>
	{
		/// <summary>
		/// These are writable fields here, whereas the library's Point3d exposes X, Y and Z as
		/// read-only properties.
		/// </summary>
		public double X, Y, Z;
		public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
		public static Point3d Origin => new Point3d(0, 0, 0);
		public Point3d TransformBy(Matrix3d m) => m.Apply(X, Y, Z, 1);
		public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
		public double DistanceTo(Point3d p) => (p - this).Length;
		public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
		public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
		public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
		public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
		public bool Equals(Point3d p) => Math.Abs(p.X - X) < 1e-10 && Math.Abs(p.Y - Y) < 1e-10 && Math.Abs(p.Z - Z) < 1e-10;
		public override bool Equals(object o) => o is Point3d p && Equals(p);
		public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
		public override string ToString() => Format(X) + "," + Format(Y) + "," + Format(Z);
		internal static string Format(double d) => Math.Round(d, 4).ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
	}

	[Serializable]
	public struct Scale3d
	{
		public double X, Y, Z;
		public Scale3d(double factor) { X = Y = Z = factor; }
		public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
		public override string ToString() => Point3d.Format(X) + "," + Point3d.Format(Y) + "," + Point3d.Format(Z);
	}

	[Serializable]
	public struct CoordinateSystem3d
	{
		public Point3d Origin;
		public Vector3d Xaxis, Yaxis;
		public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }
	}

	/// <summary>4x4 matrix, row-major, acting on column vectors.</summary>
	[Serializable]
	public struct Matrix3d
	{
		double[] m;

		public Matrix3d(double[] data) { m = (double[])data.Clone(); }

		double[] M => m ?? (m = Identity.M);

		public double this[int row, int column] => M[row * 4 + column];

		public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

		public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

		public static Matrix3d Scaling(double f, Point3d center) => new Matrix3d(new double[] {
			f, 0, 0, center.X * (1 - f), 0, f, 0, center.Y * (1 - f), 0, 0, f, center.Z * (1 - f), 0, 0, 0, 1 });

		public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
		{
			Vector3d a = axis.GetNormal();
			double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
			var r = new Matrix3d(new double[] {
				t * a.X * a.X + c, t * a.X * a.Y - s * a.Z, t * a.X * a.Z + s * a.Y, 0,
				t * a.X * a.Y + s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z - s * a.X, 0,
				t * a.X * a.Z - s * a.Y, t * a.Y * a.Z + s * a.X, t * a.Z * a.Z + c, 0,
				0, 0, 0, 1 });
			return Displacement(center.GetAsVector()) * r * Displacement(-center.GetAsVector());
		}

		/// <summary>Scale factor of the transformation (length of the transformed unit X vector).</summary>
		public double GetScale() => new Vector3d(M[0], M[4], M[8]).Length;

		public static Matrix3d operator *(Matrix3d a, Matrix3d b)
		{
			var r = new double[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += a.M[i * 4 + k] * b.M[k * 4 + j];
			return new Matrix3d(r);
		}

		public Matrix3d Inverse()
		{
			// Gauss-Jordan elimination
			double[] a = (double[])M.Clone(), inv = Identity.M;
			for (int c = 0; c < 4; c++)
			{
				int p = c;
				for (int r = c + 1; r < 4; r++)
					if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
				for (int k = 0; k < 4; k++)
				{
					double t = a[c * 4 + k]; a[c * 4 + k] = a[p * 4 + k]; a[p * 4 + k] = t;
					t = inv[c * 4 + k]; inv[c * 4 + k] = inv[p * 4 + k]; inv[p * 4 + k] = t;
				}
				double d = a[c * 4 + c];
				for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
				for (int r = 0; r < 4; r++)
				{
					if (r == c) continue;
					double f = a[r * 4 + c];
					for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
				}
			}
			return new Matrix3d(inv);
		}

		internal Point3d Apply(double x, double y, double z, double w) => new Point3d(
			M[0] * x + M[1] * y + M[2] * z + M[3] * w,
			M[4] * x + M[5] * y + M[6] * z + M[7] * w,
			M[8] * x + M[9] * y + M[10] * z + M[11] * w);
	}
}
