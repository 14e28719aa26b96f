// Stand-in for Revit's API (Autodesk.Revit.DB): points and vectors with real math. Revit can't be had here.
using System;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        internal const double Tolerance = 1e-9;

        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        /// <summary>
        /// An index other than 0 or 1, such as 3 or -1, gives Z in this stub, unlike Revit, which
        /// throws for an index outside 0 to 2.
        /// </summary>
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;

        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double f) => new XYZ(X * f, Y * f, Z * f);
        public XYZ Divide(double f) => new XYZ(X / f, Y / f, Z / f);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => GetLength() < Tolerance;
        public XYZ Normalize() { var l = GetLength(); return l < Tolerance ? Zero : Divide(l); }
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, Tolerance);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) =>
            Math.Abs(X - o.X) <= tolerance && Math.Abs(Y - o.Y) <= tolerance && Math.Abs(Z - o.Z) <= tolerance;

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double f) => a.Multiply(f);
        public static XYZ operator *(double f, XYZ a) => a.Multiply(f);
        public static XYZ operator /(XYZ a, double f) => a.Divide(f);

        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    public partial class UV
    {
        public UV() : this(0, 0) { }
        public UV(double u, double v) { U = u; V = v; }

        public double U { get; }
        public double V { get; }

        public static UV Zero => new UV(0, 0);

        public UV Add(UV o) => new UV(U + o.U, V + o.V);
        public UV Subtract(UV o) => new UV(U - o.U, V - o.V);
        public UV Multiply(double f) => new UV(U * f, V * f);
        public UV Negate() => new UV(-U, -V);
        public double GetLength() => Math.Sqrt(U * U + V * V);
        public bool IsZeroLength() => GetLength() < XYZ.Tolerance;
        public UV Normalize() { var l = GetLength(); return l < XYZ.Tolerance ? Zero : Multiply(1 / l); }
        public double DistanceTo(UV o) => Subtract(o).GetLength();
        public double DotProduct(UV o) => U * o.U + V * o.V;
        public bool IsAlmostEqualTo(UV o) => IsAlmostEqualTo(o, XYZ.Tolerance);
        public bool IsAlmostEqualTo(UV o, double tolerance) => Math.Abs(U - o.U) <= tolerance && Math.Abs(V - o.V) <= tolerance;

        public static UV operator +(UV a, UV b) => a.Add(b);
        public static UV operator -(UV a, UV b) => a.Subtract(b);
        public static UV operator *(UV a, double f) => a.Multiply(f);
        public static UV operator *(double f, UV a) => a.Multiply(f);

        public override string ToString() => $"({U:0.000000000}, {V:0.000000000})";
    }
}
