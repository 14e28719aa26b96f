// Stand-in for Revit's API (Autodesk.Revit.DB): element locations, a point or a curve. Revit can't be had here.
// (The least that the MEP files read; the element-queries area owns locations.)
namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        public Location Location { get; set; }
    }

    public abstract partial class Location { }

    public partial class LocationPoint : Location
    {
        public LocationPoint(XYZ point) { Point = point; }
        public XYZ Point { get; set; }
    }

    public partial class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
    }
}
