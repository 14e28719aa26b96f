// Stand-in for Revit's API (Autodesk.Revit.DB): an element's geometry (objects, instances, their transformation) and
// the intersection of a polyhedral solid with a line. Revit can't be had here.
// Host side: new GeometryElement(objects), new GeometryInstance(symbolGeometry, transform), Element.SetGeometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }

    public partial class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
    }

    public partial class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        public GeometryElement(IEnumerable<GeometryObject> objects) { this.objects = objects.ToList(); }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>A copy of the geometry moved by the transform.</summary>
        public GeometryElement GetTransformed(Transform transform) => new GeometryElement(objects.Select<GeometryObject, GeometryObject>(o =>
            o is Curve c ? c.CreateTransformed(transform)
            : o is Solid s ? s.Transformed(transform)
            : o is GeometryInstance gi ? new GeometryInstance(gi.SymbolGeometry, transform * gi.Transform)
            : o is GeometryElement ge ? ge.GetTransformed(transform)
            : throw new NotSupportedException($"Transforming a {o.GetType().Name} is not supported by the stand-in.")));
    }

    /// <summary>A placed copy of a symbol's geometry.</summary>
    public partial class GeometryInstance : GeometryObject
    {
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform) { SymbolGeometry = symbolGeometry; Transform = transform; }

        internal GeometryElement SymbolGeometry { get; }
        public Transform Transform { get; }

        /// <summary>The symbol's geometry placed by the instance's transform, in the coordinates of the instance's parent.</summary>
        public GeometryElement GetInstanceGeometry() => SymbolGeometry.GetTransformed(Transform);

        /// <summary>The instance's geometry (as GetInstanceGeometry()) moved further by the given transform.</summary>
        public GeometryElement GetInstanceGeometry(Transform transform) => SymbolGeometry.GetTransformed(transform * Transform);
    }

    public partial class Element
    {
        private GeometryElement geometry;

        /// <summary>Host side: the geometry Revit would compute for the element.</summary>
        public void SetGeometry(GeometryElement geometry) => this.geometry = geometry;

        public GeometryElement get_Geometry(Options options) => geometry;
    }

    public enum SolidCurveIntersectionMode { CurveSegmentsInside, CurveSegmentsOutside }

    public partial class SolidCurveIntersectionOptions
    {
        public SolidCurveIntersectionMode ResultType { get; set; } = SolidCurveIntersectionMode.CurveSegmentsInside;
    }

    public partial class SolidCurveIntersection
    {
        private readonly List<Curve> segments;
        internal SolidCurveIntersection(List<Curve> segments) { this.segments = segments; }
        public int SegmentCount => segments.Count;
    }

    public partial class Solid
    {
        internal Solid Transformed(Transform t) => new Solid(faces.Select(f => new PlanarFace(f.Vertices.Select(t.OfPoint).ToList())));

        /// <summary>
        /// The pieces of a bound line inside the solid (boundary included) or outside it: the line is cut where it
        /// crosses a face, each piece is judged by its middle, and neighbouring pieces of one kind are joined.
        /// </summary>
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            if (!(curve is Line line) || !line.IsBound) throw new NotSupportedException("The stand-in intersects solids with bound lines only.");
            double s0 = line.GetEndParameter(0), s1 = line.GetEndParameter(1);
            var cuts = new List<double> { s0, s1 };
            foreach (var f in faces)
                if (f.CrossingParameter(line.Origin, line.Direction) is double s && s > s0 && s < s1) cuts.Add(s);
            cuts.Sort();
            bool wantInside = (options ?? new SolidCurveIntersectionOptions()).ResultType == SolidCurveIntersectionMode.CurveSegmentsInside;
            var pieces = new List<(double from, double to, bool inside)>();
            for (int i = 0; i + 1 < cuts.Count; i++)
            {
                if (cuts[i + 1] - cuts[i] < 1e-9) continue;
                bool inside = Contains(line.Origin + line.Direction * ((cuts[i] + cuts[i + 1]) / 2));
                if (pieces.Count > 0 && pieces[pieces.Count - 1].inside == inside) pieces[pieces.Count - 1] = (pieces[pieces.Count - 1].from, cuts[i + 1], inside);
                else pieces.Add((cuts[i], cuts[i + 1], inside));
            }
            return new SolidCurveIntersection(pieces.Where(p => p.inside == wantInside)
                .Select(p => (Curve)Line.CreateBound(line.Origin + line.Direction * p.from, line.Origin + line.Direction * p.to)).ToList());
        }
    }
}
