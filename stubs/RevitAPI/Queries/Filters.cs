// Stand-in for Revit's API (Autodesk.Revit.DB): element filters, each testing its condition on the element's own
// state (class, category, type, owner view, bounding box, parameters, workset, extensible storage). Revit can't be had here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public partial class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        private readonly bool inverted;
        public ElementClassFilter(Type type, bool inverted = false) { this.type = type; this.inverted = inverted; }
        internal override bool Passes(Element element) => type.IsInstanceOfType(element) != inverted;
    }

    public partial class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category)) { }
        public ElementCategoryFilter(ElementId categoryId) { this.categoryId = categoryId; }
        internal override bool Passes(Element element) => element.Category?.Id == categoryId;
    }

    public partial class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<BuiltInCategory> categories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { this.categories = new HashSet<BuiltInCategory>(categories); }
        internal override bool Passes(Element element) => element.Category != null && categories.Contains(element.Category.BuiltInCategory);
    }

    public partial class ElementIsElementTypeFilter : ElementFilter
    {
        private readonly bool inverted;
        public ElementIsElementTypeFilter(bool inverted = false) { this.inverted = inverted; }
        internal override bool Passes(Element element) => element is ElementType != inverted;
    }

    public partial class ElementOwnerViewFilter : ElementFilter
    {
        private readonly ElementId viewId;
        public ElementOwnerViewFilter(ElementId viewId) { this.viewId = viewId; }
        internal override bool Passes(Element element) => element.OwnerViewId == viewId;
    }

    public partial class ElementIdSetFilter : ElementFilter
    {
        private readonly HashSet<ElementId> ids;
        public ElementIdSetFilter(ICollection<ElementId> ids) { this.ids = new HashSet<ElementId>(ids); }
        internal override bool Passes(Element element) => ids.Contains(element.Id);
    }

    public partial class ElementWorksetFilter : ElementFilter
    {
        private readonly WorksetId worksetId;
        public ElementWorksetFilter(WorksetId worksetId) { this.worksetId = worksetId; }
        internal override bool Passes(Element element) => element.WorksetId == worksetId;
    }

    /// <summary>Instances whose type is the given family symbol.</summary>
    public partial class FamilyInstanceFilter : ElementFilter
    {
        private readonly ElementId symbolId;
        /// <summary>
        /// The document argument is ignored here and the id is not checked, unlike Revit, which
        /// rejects an id that is not a family symbol.
        /// </summary>
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { symbolId = familySymbolId; }
        internal override bool Passes(Element element) => element is FamilyInstance && element.GetTypeId() == symbolId;
    }

    /// <summary>The symbols (types) of the given family.</summary>
    public partial class FamilySymbolFilter : ElementFilter
    {
        private readonly ElementId familyId;
        public FamilySymbolFilter(ElementId familyId) { this.familyId = familyId; }
        internal override bool Passes(Element element) => element is FamilySymbol s && s.Family?.Id == familyId;
    }

    public partial class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter first, second;
        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2) { first = filter1; second = filter2; }
        internal override bool Passes(Element element) => first.Passes(element) && second.Passes(element);
    }

    public partial class LogicalOrFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters;
        public LogicalOrFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
        internal override bool Passes(Element element) => filters.Any(f => f.Passes(element));
    }

    /// <summary>Elements whose bounding box meets the outline.</summary>
    public partial class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline outline;
        public BoundingBoxIntersectsFilter(Outline outline) { this.outline = outline; }
        internal override bool Passes(Element element) =>
            element.get_BoundingBox(null) is BoundingBoxXYZ b && outline.Intersects(new Outline(b.Min, b.Max), 0);
    }

    public partial class BoundingBoxContainsPointFilter : ElementFilter
    {
        private readonly XYZ point;
        public BoundingBoxContainsPointFilter(XYZ point) { this.point = point; }
        internal override bool Passes(Element element) =>
            element.get_BoundingBox(null) is BoundingBoxXYZ b && new Outline(b.Min, b.Max).Contains(point, 0);
    }

    /// <summary>Elements whose bounding box meets the solid: a box corner or its centre inside the solid,
    /// a box edge through a face of the solid, or an edge of the solid through the box.</summary>
    public partial class ElementIntersectsSolidFilter : ElementFilter
    {
        private readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) { this.solid = solid; }

        /// <summary>
        /// The test here works only on the element's bounding box, tried against the solid's
        /// corners, centre and edges, unlike Revit, which tests the element's own geometry; so an
        /// element whose box meets the solid passes here even when its geometry stays clear of the
        /// solid.
        /// </summary>
        internal override bool Passes(Element element)
        {
            if (!(element.get_BoundingBox(null) is BoundingBoxXYZ b)) return false;
            var corners = Enumerable.Range(0, 8).Select(i => new XYZ(
                (i & 1) == 0 ? b.Min.X : b.Max.X, (i & 2) == 0 ? b.Min.Y : b.Max.Y, (i & 4) == 0 ? b.Min.Z : b.Max.Z)).ToList();
            if (corners.Any(solid.Contains) || solid.Contains((b.Min + b.Max) / 2)) return true;
            var faces = solid.Faces.Cast<PlanarFace>().ToList();
            foreach (var f in faces)
                for (int i = 0; i < f.Vertices.Count; i++)
                    if (SegmentMeetsBox(f.Vertices[i], f.Vertices[(i + 1) % f.Vertices.Count], b)) return true;
            // the 12 edges join corners that differ in one coordinate
            for (int i = 0; i < 8; i++)
                foreach (int bit in new[] { 1, 2, 4 })
                    if ((i & bit) == 0 && faces.Any(f => Crosses(f, corners[i], corners[i | bit]))) return true;
            return false;
        }

        /// <summary>Clips the segment by the box's three slabs.</summary>
        private static bool SegmentMeetsBox(XYZ a, XYZ b, BoundingBoxXYZ box)
        {
            double t0 = 0, t1 = 1;
            for (int k = 0; k < 3; k++)
            {
                double d = b[k] - a[k];
                if (Math.Abs(d) < 1e-12)
                {
                    if (a[k] < box.Min[k] || a[k] > box.Max[k]) return false;
                    continue;
                }
                double u = (box.Min[k] - a[k]) / d, v = (box.Max[k] - a[k]) / d;
                t0 = Math.Max(t0, Math.Min(u, v));
                t1 = Math.Min(t1, Math.Max(u, v));
                if (t0 > t1) return false;
            }
            return true;
        }

        private static bool Crosses(PlanarFace face, XYZ a, XYZ b) => face.CrossingParameter(a, b - a) is double t && t >= 0 && t <= 1;
    }

    /// <summary>Elements that hold data of the given extensible storage schema.</summary>
    public partial class ExtensibleStorageFilter : ElementFilter
    {
        private readonly Guid schemaGuid;
        public ExtensibleStorageFilter(Guid schemaGuid) { this.schemaGuid = schemaGuid; }
        internal override bool Passes(Element element) => element.GetEntitySchemaGuids().Contains(schemaGuid);
    }

    public partial class ElementParameterFilter : ElementFilter
    {
        private readonly FilterRule rule;
        public ElementParameterFilter(FilterRule rule) { this.rule = rule; }
        internal override bool Passes(Element element) => rule.Passes(element);
    }

    public abstract partial class FilterRule
    {
        internal abstract bool Passes(Element element);
    }

    /// <summary>Passes elements whose parameter (by id) holds the given element id.</summary>
    public partial class FilterElementIdRule : FilterRule
    {
        private readonly ElementId parameterId, value;
        internal FilterElementIdRule(ElementId parameterId, ElementId value) { this.parameterId = parameterId; this.value = value; }
        internal override bool Passes(Element element) =>
            element.GetOrderedParameters().Any(p => p.Id == parameterId && p.StorageType == StorageType.ElementId && p.AsElementId() == value);
    }

    /// <summary>Passes elements whose string parameter (by id) matches the given string by the evaluator.</summary>
    public partial class FilterStringRule : FilterRule
    {
        private readonly ParameterValueProvider provider;
        private readonly FilterStringRuleEvaluator evaluator;
        private readonly string ruleString;
        public FilterStringRule(ParameterValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString)
        {
            provider = valueProvider; this.evaluator = evaluator; this.ruleString = ruleString;
        }
        internal override bool Passes(Element element) =>
            element.GetOrderedParameters().Any(p => p.Id == provider.Parameter && p.StorageType == StorageType.String && evaluator.Evaluate(p.AsString(), ruleString));
    }

    public partial class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter) { Parameter = parameter; }
        public ElementId Parameter { get; }
    }

    public abstract partial class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string ruleString);
    }

    public partial class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string value, string ruleString) => value == ruleString;
    }

    public static partial class ParameterFilterRuleFactory
    {
        public static FilterRule CreateEqualsRule(ElementId parameter, ElementId value) => new FilterElementIdRule(parameter, value);
    }
}
