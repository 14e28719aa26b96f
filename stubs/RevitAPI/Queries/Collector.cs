// Stand-in for Revit's API (Autodesk.Revit.DB): the collector that filters a document's elements.
// Revit can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Passes the elements of a document (or of a set of ids, or of a view) through every filter applied.</summary>
    public partial class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly IEnumerable<Element> source;
        private readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document) { source = document.Elements; }

        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document) =>
            filters.Add(new ElementIdSetFilter(elementIds));

        /// <summary>The elements that the view shows.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            if (!(document.GetElement(viewId) is View view)) throw new ArgumentException("viewId is not a view.");
            source = view.Shown(document.Elements);
        }

        public FilteredElementCollector WherePasses(ElementFilter filter) { filters.Add(filter); return this; }
        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsElementType() => WherePasses(new ElementIsElementTypeFilter());
        public FilteredElementCollector WhereElementIsNotElementType() => WherePasses(new ElementIsElementTypeFilter(true));
        public FilteredElementCollector WhereElementIsViewIndependent() => WherePasses(new ElementOwnerViewFilter(ElementId.InvalidElementId));

        public IList<Element> ToElements() => this.ToList();
        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();
        public Element FirstElement() => this.FirstOrDefault();

        public IEnumerator<Element> GetEnumerator() => filters.Count > 0 ? source.Where(e => filters.All(f => f.Passes(e))).ToList().GetEnumerator()
            : throw new Exceptions.InvalidOperationException("The collector does not have a filter applied.");   // as in Revit
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
