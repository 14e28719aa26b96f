/*
 * Immutable value holding a line style's name, color, weight, graphics style type and a pattern
 * given either by name or as a CommonLinePatterns value.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    public struct LineStyle
    {
        #region Constructors

        /// <summary>
        /// Sets the pattern by name, using "Solid" for a null or empty name; Pattern stays
        /// Undefined.
        /// </summary>
        public LineStyle(string name, Color c, int weight, string patName, GraphicsStyleType type = GraphicsStyleType.Projection) : this(name, c, weight, type)
        {
            PatternName = string.IsNullOrEmpty(patName) ? "Solid" : patName;
        }

        /// <summary>
        /// Sets the pattern by enum while PatternName stays empty, so only one pattern field is
        /// filled.
        /// </summary>
        public LineStyle(string name, Color c, int weight, CommonLinePatterns pat, GraphicsStyleType type = GraphicsStyleType.Projection) : this(name, c, weight, type)
        {
            Pattern = pat;
        }

        /// <summary>
        /// Private base that both constructors chain to; it resets both pattern fields before one
        /// of them is filled.
        /// </summary>
        private LineStyle(string name, Color c, int weight, GraphicsStyleType type)
        {
            Name = name;
            Color = c;
            Weight = weight;
            Type = type;
            PatternName = string.Empty;
            Pattern = CommonLinePatterns.Undefined;
        }
        #endregion

        #region Properties

        public string Name { get; private set; }

        public Color Color { get; private set; }

        public int Weight { get; private set; }

        public string PatternName { get; private set; }

        public CommonLinePatterns Pattern { get; private set; }

        public GraphicsStyleType Type { get; private set; }
        #endregion
    }
}
