// Stand-in for Revit's API (Autodesk.Revit.DB): a grid holds the curve of its line or arc. Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public partial class Grid
    {
        public Curve Curve { get; set; }
    }
}
