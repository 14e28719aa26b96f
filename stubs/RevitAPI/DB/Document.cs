// Stand-in for Revit's API (Autodesk.Revit.DB): an in-memory document of elements. Revit can't be had here.
// Host side: new Document(title) and Document.AddElement, where Revit would create elements itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly Dictionary<long, Element> elements = new Dictionary<long, Element>();
        private readonly Dictionary<BuiltInCategory, Category> categories = new Dictionary<BuiltInCategory, Category>();
        private long nextId = 1000;

        public Document(string title = "Project", string pathName = "") { Title = title; PathName = pathName; }

        public string Title { get; set; }
        public string PathName { get; set; }
        public bool IsValidObject => true;

        /// <summary>Host side: puts an element into the document, giving it an id and a unique id.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = NewElementId();
            element.UniqueId = Guid.NewGuid().ToString() + "-" + element.Id.Value.ToString("x8");
            element.Document = this;
            elements.Add(element.Id.Value, element);
            return element;
        }

        internal ElementId NewElementId() => new ElementId(nextId++);

        /// <summary>All elements of the document, in the order they were added.</summary>
        internal IEnumerable<Element> Elements => elements.Values;

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out var e) ? e : null;
        public Element GetElement(string uniqueId) => elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        /// <summary>Host side: the category object of a built-in category in this document.</summary>
        internal Category GetCategory(BuiltInCategory bic)
        {
            if (!categories.TryGetValue(bic, out var c)) categories[bic] = c = new Category(bic);
            return c;
        }

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (!elements.Remove(elementId.Value)) throw new ArgumentException("The element does not exist in the document.");
            return new List<ElementId> { elementId };
        }
    }

    public partial class Element
    {
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; internal set; }
        public Document Document { get; internal set; }
        public virtual string Name { get; set; } = string.Empty;
        public Category Category { get; set; }
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
    }

    public partial class ElementType : Element { }

    public partial class Category
    {
        internal Category(BuiltInCategory bic)
        {
            Id = new ElementId(bic);
            BuiltInCategory = bic;
            Name = bic.ToString().Replace("OST_", "");
        }

        public ElementId Id { get; }
        public string Name { get; set; }
        public BuiltInCategory BuiltInCategory { get; }

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.GetCategory(categoryId);
    }
}
