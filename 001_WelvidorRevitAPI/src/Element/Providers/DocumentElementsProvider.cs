using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Element.Providers
{
    /// <summary>
    /// Provides the elements of a document, narrowed by the filters passed
    /// </summary>
    public class DocumentElementsProvider : IElementProvider, IEnumerable<Autodesk.Revit.DB.Element>
    {
        private readonly FilteredElementCollector collector;

        /// <summary>
        /// Provides all elements of the document
        /// </summary>
        public DocumentElementsProvider(Autodesk.Revit.DB.Document document)
        {
            collector = new FilteredElementCollector(document);
            // a collector is iterated only through a filter: types or not types passes every element
            collector.WherePasses(new LogicalOrFilter(new List<ElementFilter> { new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true) }));
        }

        /// <summary>
        /// Elements of the document that pass every filter
        /// </summary>
        public IEnumerable<Autodesk.Revit.DB.Element> Elements => collector;

        /// <summary>
        /// Narrows the elements to those passing the filter
        /// </summary>
        public void WherePasses(ElementFilter filter)
        {
            // Filters accumulate on the shared collector. Each call narrows every later
            // enumeration of Elements and can never widen it.
            collector.WherePasses(filter);
        }

        /// <inheritdoc />
        public IEnumerator<Autodesk.Revit.DB.Element> GetEnumerator() => Elements.GetEnumerator();

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both see the same filters.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
