// Stand-in for Revit's API (Autodesk.Revit.DB): arcs, ellipses, curve arrays, curve projection, transformation and the
// intersections of arcs and ellipses with other curves, with real math. Revit can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The plane frame of an arc or ellipse: the point at angle t is Center + X·A·cos t + Y·B·sin t.</summary>
    internal sealed class Conic
    {
        public Conic(XYZ center, XYZ x, XYZ y, double a, double b)
        {
            Center = center; X = x.Normalize(); Y = y.Normalize(); N = X.CrossProduct(Y).Normalize(); A = a; B = b;
        }

        public XYZ Center { get; }
        public XYZ X { get; }
        public XYZ Y { get; }
        public XYZ N { get; }
        public double A { get; }
        public double B { get; }

        public XYZ At(double t) => Center + X * (A * Math.Cos(t)) + Y * (B * Math.Sin(t));

        /// <summary>In-plane coordinates scaled so that the conic is the unit circle, and the height above the plane.</summary>
        public XYZ Local(XYZ p) { var d = p - Center; return new XYZ(d.DotProduct(X) / A, d.DotProduct(Y) / B, d.DotProduct(N)); }
        public XYZ LocalVector(XYZ v) => new XYZ(v.DotProduct(X) / A, v.DotProduct(Y) / B, v.DotProduct(N));

        /// <summary>Zero on the conic, negative inside it (in its plane).</summary>
        public double Implicit(XYZ p) { var l = Local(p); return l.X * l.X + l.Y * l.Y - 1; }

        public double Angle(XYZ p) { var l = Local(p); return Math.Atan2(l.Y, l.X); }

        public bool SameAs(Conic o) =>
            Center.IsAlmostEqualTo(o.Center, 1e-9) && (N.IsAlmostEqualTo(o.N, 1e-9) || N.IsAlmostEqualTo(-o.N, 1e-9)) &&
            Math.Abs(A - o.A) < 1e-9 && Math.Abs(B - o.B) < 1e-9 &&
            (Math.Abs(A - B) < 1e-9 || X.IsAlmostEqualTo(o.X, 1e-9) || X.IsAlmostEqualTo(-o.X, 1e-9));

        public Conic Transformed(Transform t) => new Conic(t.OfPoint(Center), t.OfVector(X), t.OfVector(Y), A, B);

        /// <summary>Raw parameters along the line Origin + Direction·s where it meets the conic, in increasing order.</summary>
        public List<double> MeetLine(XYZ origin, XYZ direction)
        {
            XYZ o = Local(origin), d = LocalVector(direction);
            var result = new List<double>();
            if (Math.Abs(d.Z) > 1e-12)
            {
                // the line crosses the plane once
                double s = -o.Z / d.Z;
                if (Math.Abs(Implicit(origin + direction * s)) < 1e-7) result.Add(s);
                return result;
            }
            if (Math.Abs(o.Z) > 1e-9) return result;
            double qa = d.X * d.X + d.Y * d.Y, qb = 2 * (o.X * d.X + o.Y * d.Y), qc = o.X * o.X + o.Y * o.Y - 1;
            double disc = qb * qb - 4 * qa * qc;
            if (disc < -1e-12) return result;
            if (disc < 1e-12) { result.Add(-qb / (2 * qa)); return result; }
            double root = Math.Sqrt(disc);
            result.Add((-qb - root) / (2 * qa));
            result.Add((-qb + root) / (2 * qa));
            return result;
        }
    }

    public abstract partial class Curve : GeometryObject
    {
        /// <summary>The frame of an arc or ellipse, else null.</summary>
        internal virtual Conic Conic => null;

        /// <summary>The nearest point of the curve: a search along the raw parameter (lines override it).</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            const int samples = 360;
            double step = (end - start) / samples, best = start, bestDistance = PointAt(start).DistanceTo(point);
            for (int i = 0; i <= samples; i++)
            {
                double t = start + i * step, d = PointAt(t).DistanceTo(point);
                if (d < bestDistance) { best = t; bestDistance = d; }
            }
            double lo = Math.Max(Math.Min(start, end), best - Math.Abs(step)), hi = Math.Min(Math.Max(start, end), best + Math.Abs(step));
            for (int i = 0; i < 100; i++)
            {
                double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (PointAt(m1).DistanceTo(point) < PointAt(m2).DistanceTo(point)) hi = m2; else lo = m1;
            }
            var p = PointAt((lo + hi) / 2);
            return new IntersectionResult { XYZPoint = p, Parameter = (lo + hi) / 2, Distance = p.DistanceTo(point) };
        }

        public virtual Curve CreateTransformed(Transform transform) =>
            throw new NotSupportedException($"Transforming a {GetType().Name} is not supported by the stand-in.");

        /// <summary>For a raw angle of a closed conic: the raw parameter within the curve's range, if it falls there.</summary>
        internal bool AngleInRange(double angle, out double raw)
        {
            const double tol = 1e-9, turn = 2 * Math.PI;
            double lo = Math.Min(start, end), hi = Math.Max(start, end);
            raw = lo + ((angle - lo) % turn + turn) % turn;
            if (raw > hi + tol && raw - turn >= lo - tol) raw -= turn;
            return raw <= hi + tol;
        }

        /// <summary>Intersection of this arc or ellipse with a line, arc or ellipse; points in the order of this curve.</summary>
        protected CurveIntersectResult IntersectConic(Curve other)
        {
            Conic c1 = Conic, c2 = other.Conic;
            var points = new List<CurveOverlapPoint>();
            void Add(XYZ p)
            {
                if (!AngleInRange(c1.Angle(p), out double t1)) return;
                double t2;
                if (other is Line line) { t2 = line.RawParameterOf(p); if (!line.ContainsRaw(t2, 1e-9)) return; }
                else if (!other.AngleInRange(c2.Angle(p), out t2)) return;
                if (!points.Any(q => q.Point.IsAlmostEqualTo(p, 1e-7))) points.Add(new CurveOverlapPoint(p, t1, t2));
            }

            if (other is Line l)
                foreach (var s in c1.MeetLine(l.Origin, l.Direction)) Add(l.Origin + l.Direction * s);
            else if (c2 == null)
                throw new NotSupportedException($"Intersection of {GetType().Name} and {other.GetType().Name} is not supported by the stand-in.");
            else if (c1.SameAs(c2))
                return new CurveIntersectResult(SetComparisonResult.Equal, null);
            else if (c1.N.CrossProduct(c2.N).GetLength() < 1e-9)
            {
                if (Math.Abs(c2.Local(c1.Center).Z) > 1e-9) return new CurveIntersectResult(SetComparisonResult.Disjoint, null);
                // coplanar: roots of the other conic's implicit function along this curve, found by sign changes and bisection
                const int samples = 1440;
                double step = (end - start) / samples;
                double F(double t) => c2.Implicit(PointAt(t));
                for (int i = 0; i < samples; i++)
                {
                    double a = start + i * step, b = a + step, fa = F(a), fb = F(b);
                    if (Math.Abs(fa) < 1e-12) { Add(PointAt(a)); continue; }
                    if (i == samples - 1 && Math.Abs(fb) < 1e-12) { Add(PointAt(b)); continue; }
                    if (fa * fb > 0) continue;
                    for (int k = 0; k < 100; k++) { double m = (a + b) / 2, fm = F(m); if (fa * fm <= 0) b = m; else { a = m; fa = fm; } }
                    Add(PointAt((a + b) / 2));
                }
            }
            else
            {
                // the planes meet in a line: points of this conic on that line that lie on the other conic
                XYZ dir = c1.N.CrossProduct(c2.N).Normalize();
                double d1 = c1.N.DotProduct(c1.Center), d2 = c2.N.DotProduct(c2.Center);
                XYZ origin = (c2.N.CrossProduct(dir) * d1 + dir.CrossProduct(c1.N) * d2) / dir.DotProduct(c1.N.CrossProduct(c2.N));
                foreach (var s in c1.MeetLine(origin, dir))
                {
                    var p = origin + dir * s;
                    if (Math.Abs(c2.Implicit(p)) < 1e-7) Add(p);
                }
            }
            points.Sort((a, b) => a.FirstParameter.CompareTo(b.FirstParameter) * Math.Sign(end - start));
            return new CurveIntersectResult(points.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint, points);
        }

        /// <summary>Points at equal steps of the raw parameter, ends included (arcs and ellipses).</summary>
        protected IList<XYZ> TessellateByAngle()
        {
            int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(end - start) / (Math.PI / 36)));
            return Enumerable.Range(0, n + 1).Select(i => PointAt(start + (end - start) * i / n)).ToList();
        }
    }

    public partial class Line
    {
        public override IntersectionResult Project(XYZ point)
        {
            double s = RawParameterOf(point);
            if (IsBound) s = Math.Max(Math.Min(start, end), Math.Min(Math.Max(start, end), s));
            var p = PointAt(s);
            return new IntersectionResult { XYZPoint = p, Parameter = s, Distance = p.DistanceTo(point) };
        }

        public override Curve CreateTransformed(Transform transform) => IsBound
            ? CreateBound(transform.OfPoint(GetEndPoint(0)), transform.OfPoint(GetEndPoint(1)))
            : CreateUnbound(transform.OfPoint(Origin), transform.OfVector(Direction));
    }

    /// <summary>A circular arc; its raw parameter is the angle from its X direction.</summary>
    public partial class Arc : Curve
    {
        private readonly Conic conic;

        private Arc(Conic conic, double startAngle, double endAngle) { this.conic = conic; start = startAngle; end = endAngle; IsBound = true; }

        internal override Conic Conic => conic;
        public XYZ Center => conic.Center;

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) =>
            new Arc(new Conic(center, xAxis, yAxis, radius, radius), startAngle, endAngle);

        /// <summary>The arc from one end to the other through a point on it.</summary>
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            XYZ a = pointOnArc - end0, b = end1 - end0, n = a.CrossProduct(b);
            if (n.GetLength() < 1e-9) throw new ArgumentException("The points are on one line.");
            // circumcentre of the triangle end0, pointOnArc, end1
            XYZ center = end0 + (b.CrossProduct(n) * a.DotProduct(a) + n.CrossProduct(a) * b.DotProduct(b)) / (2 * n.DotProduct(n));
            XYZ x = (end0 - center).Normalize();
            var conic = new Conic(center, x, n.Normalize().CrossProduct(x), center.DistanceTo(end0), center.DistanceTo(end0));
            double endAngle = conic.Angle(end1);
            return new Arc(conic, 0, endAngle <= 0 ? endAngle + 2 * Math.PI : endAngle);
        }

        protected override XYZ PointAt(double raw) => conic.At(raw);
        public override double Length => conic.A * Math.Abs(end - start);
        public override IList<XYZ> Tessellate() => TessellateByAngle();
        protected override CurveIntersectResult IntersectCurve(Curve other) => IntersectConic(other);
        public override Curve CreateTransformed(Transform transform) => new Arc(conic.Transformed(transform), start, end);
    }

    /// <summary>An elliptical arc; its raw parameter is the angle t of Center + X·a·cos t + Y·b·sin t.</summary>
    public partial class Ellipse : Curve
    {
        private readonly Conic conic;

        private Ellipse(Conic conic, double startParameter, double endParameter) { this.conic = conic; start = startParameter; end = endParameter; IsBound = true; }

        internal override Conic Conic => conic;

        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter) =>
            new Ellipse(new Conic(center, xAxis, yAxis, xRadius, yRadius), startParameter, endParameter);

        protected override XYZ PointAt(double raw) => conic.At(raw);

        /// <summary>Simpson's rule over the speed |dP/dt|.</summary>
        public override double Length
        {
            get
            {
                const int n = 1000;
                double h = (end - start) / n, sum = 0;
                double Speed(double t) => Math.Sqrt(Math.Pow(conic.A * Math.Sin(t), 2) + Math.Pow(conic.B * Math.Cos(t), 2));
                for (int i = 0; i <= n; i++) sum += Speed(start + i * h) * (i == 0 || i == n ? 1 : i % 2 == 1 ? 4 : 2);
                return Math.Abs(sum * h / 3);
            }
        }

        public override IList<XYZ> Tessellate() => TessellateByAngle();
        protected override CurveIntersectResult IntersectCurve(Curve other) => IntersectConic(other);
        public override Curve CreateTransformed(Transform transform) => new Ellipse(conic.Transformed(transform), start, end);
    }

    public partial class CurveArray : IEnumerable
    {
        private readonly List<Curve> curves = new List<Curve>();
        public void Append(Curve curve) => curves.Add(curve);
        public int Size => curves.Count;
        public Curve get_Item(int index) => curves[index];
        public IEnumerator GetEnumerator() => curves.GetEnumerator();
    }

    public partial class CurveLoop
    {
        public IEnumerator<Curve> GetCurveLoopIterator() => GetEnumerator();
    }
}
