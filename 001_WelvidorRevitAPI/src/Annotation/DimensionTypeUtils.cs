using System.Linq;

using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Annotation
{
    /// <summary>
    /// Dimension types found or made by name, and their look.
    /// </summary>
    public static class DimensionTypeUtils
    {
        /// <summary>
        /// Text size of Revit's standard dimension types (3/32"), in feet.
        /// </summary>
        private const double BaseTextSize = 3.0 / 32 / 12;

        /// <summary>
        /// Gets the dimension type of that style and name, or makes it from
        /// the first type of that style; sets its arrow head when an element
        /// type of that name exists. Null when the document has no type of
        /// that style.
        /// </summary>
        public static DimensionType GetOrCreateDimensionType(Autodesk.Revit.DB.Document doc, DimensionStyleType styleType, string typeName, string arrowTypeName)
        {
            var types = new FilteredElementCollector(doc)
                .OfClass(typeof(DimensionType))
                .Cast<DimensionType>()
                .Where(t => t.StyleType == styleType)
                .ToList();

            var dimType = types.FirstOrDefault(t => t.Name == typeName)
                ?? types.FirstOrDefault()?.Duplicate(typeName) as DimensionType;
            if (dimType is null)
            {
                return null;
            }

            var arrow = new FilteredElementCollector(doc)
                .OfClass(typeof(ElementType))
                .FirstOrDefault(e => e.Name == arrowTypeName && !(e is DimensionType));
            if (arrow != null)
            {
                dimType.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD)?.Set(arrow.Id);
            }

            return dimType;
        }

        /// <summary>
        /// Sets the text size to that many times the standard size.
        /// </summary>
        public static void Scale(this DimensionType dimType, double scale)
        {
            dimType.LookupParameter("Text Size")?.Set(BaseTextSize * scale);
        }

        /// <summary>
        /// Sets the colour (red + green * 256 + blue * 65536).
        /// </summary>
        public static void SetColor(this DimensionType dimType, long color)
        {
            dimType.LookupParameter("Color")?.Set((int)color);
        }
    }
}
