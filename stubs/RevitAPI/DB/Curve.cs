// Stand-in for Revit's API (Autodesk.Revit.DB): curves with real math. Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult { Disjoint, Overlap, Subset, Superset, Equal }

    public enum CurveIntersectResultOption { Simple, Detailed }

    public partial class CurveOverlapPoint
    {
        internal CurveOverlapPoint(XYZ point, double first, double second) { Point = point; FirstParameter = first; SecondParameter = second; }
        public XYZ Point { get; }
        public double FirstParameter { get; }
        public double SecondParameter { get; }
    }

    public partial class CurveIntersectResult
    {
        private readonly IList<CurveOverlapPoint> overlaps;
        internal CurveIntersectResult(SetComparisonResult result, IList<CurveOverlapPoint> overlaps) { Result = result; this.overlaps = overlaps; }
        public SetComparisonResult Result { get; }
        public IList<CurveOverlapPoint> GetOverlaps() => overlaps;
    }

    /// <summary>A curve: a start and end raw parameter on an unbound shape; bound when both are finite.</summary>
    public abstract partial class Curve
    {
        protected double start, end;

        public bool IsBound { get; protected set; }

        /// <summary>Point at a raw parameter.</summary>
        protected abstract XYZ PointAt(double rawParameter);

        /// <summary>Length of a bound curve whose raw parameter runs along its length (curves of other parameters override it).</summary>
        public virtual double Length => IsBound ? Math.Abs(end - start) : throw new InvalidOperationException("The curve is unbound.");

        public double GetEndParameter(int index) => index == 0 ? start : end;
        public XYZ GetEndPoint(int index) => IsBound ? PointAt(GetEndParameter(index)) : throw new InvalidOperationException("The curve is unbound.");

        public double ComputeRawParameter(double normalized) => start + (end - start) * normalized;

        public XYZ Evaluate(double parameter, bool normalized) => PointAt(normalized ? ComputeRawParameter(parameter) : parameter);

        public SetComparisonResult Intersect(Curve other) => Intersect(other, CurveIntersectResultOption.Simple).Result;

        public CurveIntersectResult Intersect(Curve other, CurveIntersectResultOption option)
        {
            var result = IntersectCurve(other);
            return option == CurveIntersectResultOption.Detailed ? result : new CurveIntersectResult(result.Result, null);
        }

        /// <summary>Detailed intersection; each kind of curve pairs itself with the others it can meet, else the other curve is asked.</summary>
        protected virtual CurveIntersectResult IntersectCurve(Curve other)
        {
            // Pairs that no curve class here handles end in NotSupportedException in this stub,
            // unlike Revit, which intersects any two curves.
            if (other is Line || other.GetType() == GetType())
                throw new NotSupportedException($"Intersection of {GetType().Name} and {other.GetType().Name} is not supported by the stand-in.");
            var swapped = other.IntersectCurve(this);
            return new CurveIntersectResult(swapped.Result, swapped.GetOverlaps()?
                .Select(o => new CurveOverlapPoint(o.Point, o.SecondParameter, o.FirstParameter)).OrderBy(o => o.FirstParameter).ToList());
        }

        internal bool ContainsRaw(double raw, double tolerance) =>
            !IsBound || (raw >= Math.Min(start, end) - tolerance && raw <= Math.Max(start, end) + tolerance);
    }

    public partial class Line : Curve
    {
        private Line(XYZ origin, XYZ direction) { Origin = origin; Direction = direction.Normalize(); }

        /// <summary>For a bound line, the start point.</summary>
        public XYZ Origin { get; }
        public XYZ Direction { get; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var d = endpoint2 - endpoint1;
            // Only points closer than 1e-6 feet are refused here, unlike Revit, which refuses any
            // line shorter than the application's short curve tolerance, a far larger length.
            if (d.GetLength() < 1e-6) throw new ArgumentException("The points are too close to each other.");
            return new Line(endpoint1, d) { start = 0, end = d.GetLength(), IsBound = true };
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength()) throw new ArgumentException("The direction is zero length.");
            return new Line(origin, direction) { start = double.NegativeInfinity, end = double.PositiveInfinity };
        }

        protected override XYZ PointAt(double raw) => Origin + Direction * raw;

        internal double RawParameterOf(XYZ point) => (point - Origin).DotProduct(Direction);

        protected override CurveIntersectResult IntersectCurve(Curve other)
        {
            if (!(other is Line line)) return base.IntersectCurve(other);
            const double tol = 1e-9;
            XYZ w = Origin - line.Origin;
            double b = Direction.DotProduct(line.Direction);
            double denom = 1 - b * b;
            if (denom < tol)
            {
                // parallel: collinear lines overlap, others never meet
                bool collinear = w.CrossProduct(Direction).GetLength() < 1e-6;
                // Any two collinear lines give Equal here, whatever their bounds, with no overlap
                // points; Revit compares the bound segments and can give Disjoint, Subset,
                // Superset or Overlap.
                return new CurveIntersectResult(collinear ? SetComparisonResult.Equal : SetComparisonResult.Disjoint, null);
            }
            double d = Direction.DotProduct(w), e = line.Direction.DotProduct(w);
            double s = (b * e - d) / denom, t = (e - b * d) / denom;
            XYZ p = PointAt(s), q = line.PointAt(t);
            if (p.DistanceTo(q) > 1e-6 || !ContainsRaw(s, 1e-9) || !line.ContainsRaw(t, 1e-9))
                return new CurveIntersectResult(SetComparisonResult.Disjoint, null);
            return new CurveIntersectResult(SetComparisonResult.Overlap, new List<CurveOverlapPoint> { new CurveOverlapPoint(p, s, t) });
        }
    }
}
