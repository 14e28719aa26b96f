// Stand-in for Revit's API (Autodesk.Revit.DB, .Creation): detail and model curves (their curve is their location
// curve, which turns about an axis), sketch planes, dimensions and the family document's extrusion forms, made by the
// creation calls the project makes. Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.DB
{
    public abstract partial class Curve
    {
        /// <summary>The reference to the element whose geometry this curve is (null for a free curve).</summary>
        public Reference Reference { get; internal set; }
    }

    public partial class CurveElement
    {
        /// <summary>The curve, kept as the element's location.</summary>
        public Curve GeometryCurve
        {
            get => (Location as LocationCurve)?.Curve;
            set { value.Reference = new Reference(this); Location = new LocationCurve(value); }
        }

        /// <summary>The graphics style the curve is drawn in.</summary>
        public Element LineStyle { get; set; }
    }

    public partial class LocationCurve
    {
        /// <summary>Turns the curve about the axis line by the angle (radians, counter-clockwise seen down the axis).</summary>
        public bool Rotate(Line axis, double angle)
        {
            var turned = Curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.GetEndPoint(0)));
            turned.Reference = Curve.Reference;
            Curve = turned;
            return true;
        }
    }

    public partial class DetailCurve
    {
        public View View { get; internal set; }
    }

    /// <summary>A form extruded from closed profiles: its profiles are the bottom and the top loop.</summary>
    public partial class Form : Element
    {
        internal List<List<XYZ>> Profiles { get; } = new List<List<XYZ>>();
        public int ProfileCount => Profiles.Count;
    }

    /// <summary>
    /// This stub has three styles only; Revit's DimensionStyleType also has radial, diameter, arc
    /// length and spot styles, among others.
    /// </summary>
    public enum DimensionStyleType { Linear = 0, Angular = 1, LinearFixed = 8 }

    public partial class DimensionType : ElementType
    {
        /// <summary>Host side: a dimension type of a style, as a project template holds them.</summary>
        public DimensionType(DimensionStyleType styleType) { StyleType = styleType; }

        public DimensionStyleType StyleType { get; }

        public ElementType Duplicate(string name)
        {
            if (Document.Elements.OfType<DimensionType>().Any(t => t.Name == name))
                throw new System.ArgumentException($"A dimension type named '{name}' already exists.");
            var copy = Document.AddElement(new DimensionType(StyleType) { Name = name, Category = Category });
            CopyParametersTo(copy);
            return copy;
        }
    }

    public partial class Element
    {
        internal void CopyParametersTo(Element target)
        {
            foreach (var p in parameters)
            {
                object value = p.StorageType switch
                {
                    StorageType.Double => p.AsDouble(),
                    StorageType.Integer => p.AsInteger(),
                    StorageType.String => p.AsString(),
                    StorageType.ElementId => p.AsElementId(),
                    _ => null,
                };
                target.AddParameter(p.Definition, p.StorageType, value, p.SharedGuid);
            }
        }
    }

    public partial class Dimension : Element
    {
        public ReferenceArray References { get; internal set; }
        public DimensionType DimensionType { get; internal set; }
        public Curve Curve { get; internal set; }

        internal static T Make<T>(Document document, Curve curve, IEnumerable<Reference> references, DimensionType type) where T : Dimension, new()
        {
            var refs = new ReferenceArray();
            foreach (var r in references)
            {
                if (document.GetElement(r.ElementId) == null) throw new System.ArgumentException("A reference is not to an element of the document.");
                refs.Append(r);
            }
            return document.AddElement(new T { References = refs, DimensionType = type, Curve = curve, Name = type.Name });
        }
    }

    public partial class AngularDimension : Dimension
    {
        /// <summary>An angle between two non-parallel lines.</summary>
        public static AngularDimension Create(Document document, View dbView, Arc arc, IList<Reference> references, DimensionType dimensionStyle)
        {
            if (dimensionStyle.StyleType != DimensionStyleType.Angular) throw new System.ArgumentException("The dimension type is not angular.");
            var lines = references.Select(r => (document.GetElement(r.ElementId) as CurveElement)?.GeometryCurve as Line).ToList();
            if (lines.Count != 2 || lines.Any(l => l == null) || lines[0].Direction.CrossProduct(lines[1].Direction).IsZeroLength())
                throw new ArgumentsInconsistentException("An angular dimension needs references to two lines that are not parallel.");
            return Make<AngularDimension>(document, arc, references, dimensionStyle);
        }
    }

    public partial class Reference
    {
        private readonly Element element;
        private Element linked;

        public Reference(Element element) { this.element = element; }

        public ElementId ElementId => element.Id;
        public ElementId LinkedElementId => linked?.Id ?? ElementId.InvalidElementId;

        /// <summary>A reference into a linked document can't change what it points to.</summary>
        public bool IsReadOnly => linked != null;

        /// <summary>This reference, seen from the host document through a link instance.</summary>
        public Reference CreateLinkReference(RevitLinkInstance linkInstance) => new Reference(linkInstance) { linked = element };
    }

    public partial class ReferenceArray : System.Collections.IEnumerable
    {
        /// <summary>
        /// Revit's ReferenceArray also offers Insert, IsEmpty, set_Item and forward and reverse
        /// iterators; this stub has only appending, clearing, reading by index and enumeration.
        /// </summary>
        private readonly List<Reference> references = new List<Reference>();
        public int Size => references.Count;
        public void Append(Reference reference) => references.Add(reference);
        public void Clear() => references.Clear();
        public Reference get_Item(int index) => references[index];
        public System.Collections.IEnumerator GetEnumerator() => references.GetEnumerator();
    }

    public static partial class DocumentValidation
    {
        /// <summary>
        /// In this stub any element found in the document counts as deletable; Revit's
        /// CanDeleteElement also answers false for elements that exist but that Revit won't let be
        /// deleted.
        /// </summary>
        public static bool CanDeleteElement(Document document, ElementId elementId) => document.GetElement(elementId) != null;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public abstract partial class ItemFactoryBase
    {
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (view is View3D) throw new System.ArgumentException("Detail curves can't be drawn in a 3D view.");
            return document.AddElement(new DetailCurve
            {
                GeometryCurve = geometryCurve,
                View = view,
                Category = Category.GetCategory(document, BuiltInCategory.OST_Lines),
            });
        }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            var plane = sketchPlane.GetPlane();
            if (geometryCurve.Tessellate().Any(p => System.Math.Abs((p - plane.Origin).DotProduct(plane.Normal)) > 1e-9))
                throw new System.ArgumentException("The curve is not in the plane of the sketch plane.");
            return document.AddElement(new ModelCurve
            {
                GeometryCurve = geometryCurve,
                Category = Category.GetCategory(document, BuiltInCategory.OST_Lines),
            });
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            if (references.Size < 2) throw new System.ArgumentException("A dimension needs at least two references.");
            if (dimensionType.StyleType != DimensionStyleType.Linear && dimensionType.StyleType != DimensionStyleType.LinearFixed)
                throw new System.ArgumentException("The dimension type is not linear.");
            return Dimension.Make<Dimension>(document, line, references.Cast<Reference>(), dimensionType);
        }
    }

    public partial class FamilyItemFactory
    {

        /// <summary>Extrudes one closed loop of model curves along a direction.</summary>
        public Form NewExtrusionForm(bool isSolid, ReferenceArray profile, XYZ direction)
        {
            var curves = profile.Cast<Reference>().Select(r => (document.GetElement(r.ElementId) as ModelCurve)?.GeometryCurve).ToList();
            if (curves.Count == 0 || curves.Any(c => c == null)) throw new System.ArgumentException("The profile holds a reference that is not to a model curve.");
            var loop = CurveLoopPoints(curves) ?? throw new System.ArgumentException("The profile curves don't form one closed loop.");
            // every point must lie in the plane through the first with the loop's normal
            var normal = PlanarFace.NormalOf(loop);
            if (normal.IsZeroLength() || loop.Any(p => System.Math.Abs((p - loop[0]).DotProduct(normal)) > 1e-6))
                throw new System.ArgumentException("The profile is not planar.");
            if (System.Math.Abs(normal.DotProduct(direction.Normalize())) < 1e-9) throw new System.ArgumentException("The direction lies in the profile's plane.");
            var form = new Form();
            form.Profiles.Add(loop);
            form.Profiles.Add(loop.Select(p => p + direction).ToList());
            return document.AddElement(form);
        }

        /// <summary>The points of the curves chained end to end into a closed loop (in any order and direction), or null.</summary>
        private static List<XYZ> CurveLoopPoints(List<Curve> curves)
        {
            const double tol = 1e-6;
            var left = curves.Select(c => c.Tessellate().ToList()).ToList();
            var points = new List<XYZ>(left[0]);
            left.RemoveAt(0);
            while (left.Count > 0)
            {
                var last = points[points.Count - 1];
                var next = left.FirstOrDefault(pts => pts[0].IsAlmostEqualTo(last, tol) || pts[pts.Count - 1].IsAlmostEqualTo(last, tol));
                if (next == null) return null;
                left.Remove(next);
                if (!next[0].IsAlmostEqualTo(last, tol)) next.Reverse();
                points.AddRange(next.Skip(1));
            }
            if (!points[points.Count - 1].IsAlmostEqualTo(points[0], tol)) return null;
            points.RemoveAt(points.Count - 1);
            return points;
        }
    }
}
