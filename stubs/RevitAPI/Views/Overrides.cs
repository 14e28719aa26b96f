// Stand-in for Revit's API (Autodesk.Revit.DB): colours and graphic overrides of elements in a view. Revit can't be
// had here.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; IsValid = true; }
        private Color() { }

        /// <summary>A colour that sets nothing: an override holding it leaves the element's own colour.</summary>
        internal static Color None => new Color();

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid { get; }
    }

    public partial class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }
        public OverrideGraphicSettings(OverrideGraphicSettings other) { ProjectionLineColor = other.ProjectionLineColor; }

        public Color ProjectionLineColor { get; private set; } = Color.None;

        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color;
            return this;
        }
    }

    public partial class View
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        /// <summary>Overrides are kept by graphical views, not by browsers and internal views.</summary>
        public bool AreGraphicsOverridesAllowed() =>
            ViewType != ViewType.Undefined && ViewType != ViewType.ProjectBrowser && ViewType != ViewType.SystemBrowser && ViewType != ViewType.Internal;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            overrides.TryGetValue(elementId, out var s) ? new OverrideGraphicSettings(s) : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            if (!AreGraphicsOverridesAllowed()) throw new System.InvalidOperationException("The view does not allow graphic overrides.");
            overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);
        }
    }
}
