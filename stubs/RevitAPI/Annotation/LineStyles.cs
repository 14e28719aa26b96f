// Stand-in for Revit's API (Autodesk.Revit.DB): sub-categories with their line colour, weight and pattern, graphics
// styles and line patterns, as the project makes and reads them. Revit can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum GraphicsStyleType { Projection = 1, Cut = 2 }

    public partial class Document
    {
        private Settings settings;

        public Settings Settings => settings ??= new Settings(this);
    }

    public partial class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public partial class Categories
    {
        private readonly Document document;
        internal Categories(Document document) { this.document = document; }

        public Category get_Item(BuiltInCategory categoryId) => document.GetCategory(categoryId);

        public Category NewSubcategory(Category parentCategory, string name)
        {
            if (parentCategory.Parent != null) throw new ArgumentException("A sub-category can't have sub-categories.");
            if (string.IsNullOrEmpty(name) || parentCategory.SubCategories.Contains(name))
                throw new ArgumentException($"The name '{name}' is empty or already used by a sub-category of {parentCategory.Name}.");
            var sub = new Category(document, parentCategory, name);
            parentCategory.SubCategories.Insert(name, sub);
            return sub;
        }
    }

    public partial class CategoryNameMap : IEnumerable
    {
        /// <summary>
        /// This stub has only membership, insertion and enumeration; Revit's CategoryNameMap also
        /// has get_Item by name, Size and IsEmpty.
        /// </summary>
        private readonly SortedDictionary<string, Category> map = new SortedDictionary<string, Category>();
        public bool Contains(string key) => map.ContainsKey(key);
        public bool Insert(string key, Category item) { if (map.ContainsKey(key)) return false; map[key] = item; return true; }
        public IEnumerator GetEnumerator() => map.Values.GetEnumerator();
    }

    public partial class Category
    {
        private readonly Dictionary<GraphicsStyleType, int> lineWeights = new Dictionary<GraphicsStyleType, int>();
        private readonly Dictionary<GraphicsStyleType, ElementId> linePatternIds = new Dictionary<GraphicsStyleType, ElementId>();
        private readonly Dictionary<GraphicsStyleType, GraphicsStyle> graphicsStyles = new Dictionary<GraphicsStyleType, GraphicsStyle>();

        /// <summary>A sub-category: its own id, and a graphics style per style type, as Revit makes them.</summary>
        internal Category(Document document, Category parent, string name)
        {
            Id = document.NewElementId();
            BuiltInCategory = BuiltInCategory.INVALID;
            Name = name;
            Parent = parent;
            LineColor = parent.LineColor;
            foreach (GraphicsStyleType type in Enum.GetValues(typeof(GraphicsStyleType)))
                graphicsStyles[type] = document.AddElement(new GraphicsStyle { Name = name, GraphicsStyleType = type, GraphicsStyleCategory = this, Category = this });
        }

        public Category Parent { get; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public Color LineColor { get; set; } = new Color(0, 0, 0);

        public int? GetLineWeight(GraphicsStyleType graphicsStyleType) => lineWeights.TryGetValue(graphicsStyleType, out var w) ? w : (int?)null;

        public void SetLineWeight(int lineWeight, GraphicsStyleType graphicsStyleType)
        {
            if (lineWeight < 1 || lineWeight > 16) throw new ArgumentOutOfRangeException(nameof(lineWeight), "A line weight runs from 1 to 16.");
            lineWeights[graphicsStyleType] = lineWeight;
        }

        public ElementId GetLinePatternId(GraphicsStyleType graphicsStyleType) =>
            linePatternIds.TryGetValue(graphicsStyleType, out var id) ? id : LinePatternElement.GetSolidPatternId();

        public void SetLinePatternId(ElementId linePatternId, GraphicsStyleType graphicsStyleType) => linePatternIds[graphicsStyleType] = linePatternId;

        public GraphicsStyle GetGraphicsStyle(GraphicsStyleType graphicsStyleType) => graphicsStyles.TryGetValue(graphicsStyleType, out var gs) ? gs : null;
    }

    public partial class GraphicsStyle
    {
        public GraphicsStyleType GraphicsStyleType { get; internal set; }
        public Category GraphicsStyleCategory { get; internal set; }
    }

    public enum LinePatternSegmentType { Dash = 0, Space = 1, Dot = 2 }

    public partial class LinePatternSegment
    {
        public LinePatternSegment(LinePatternSegmentType type, double length) { Type = type; Length = length; }
        public LinePatternSegmentType Type { get; set; }
        public double Length { get; set; }
    }

    public partial class LinePattern
    {
        private List<LinePatternSegment> segments = new List<LinePatternSegment>();
        public LinePattern(string name) { Name = name; }
        public string Name { get; set; }
        public IList<LinePatternSegment> GetSegments() => segments.ToList();
        public void SetSegments(IList<LinePatternSegment> segments) => this.segments = segments.ToList();
    }

    public partial class LinePatternElement : Element
    {
        private LinePattern pattern;

        /// <summary>The built-in solid pattern: an id with no element behind it.</summary>
        private static readonly ElementId SolidPatternId = new ElementId(-3000010L);

        public static ElementId GetSolidPatternId() => SolidPatternId;

        public LinePattern GetLinePattern() => pattern;

        public static LinePatternElement GetLinePatternElementByName(Document document, string name) =>
            document.Elements.OfType<LinePatternElement>().FirstOrDefault(e => e.Name == name);

        public static LinePatternElement Create(Document document, LinePattern linePattern)
        {
            if (GetLinePatternElementByName(document, linePattern.Name) != null)
                throw new ArgumentException($"A line pattern named '{linePattern.Name}' already exists.");
            return document.AddElement(new LinePatternElement { Name = linePattern.Name, pattern = linePattern });
        }
    }
}
