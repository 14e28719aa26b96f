// Stand-in for Revit's API (Autodesk.Revit.DB): the least of the element basics that the element queries area owns
// (level, owner view, type id, location, symbol, family, elevation), kept apart so that duplicates can be dropped.
// Revit can't be had here.
namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private ElementId typeId = ElementId.InvalidElementId;

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        public Location Location { get; set; }

        public ElementId GetTypeId() => typeId;
        public void ChangeTypeId(ElementId typeId) => this.typeId = typeId;
    }

    public partial class Location { }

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

    public partial class FamilyInstance
    {
        private FamilySymbol symbol;

        /// <summary>The instance's type; setting it changes the type id too.</summary>
        public FamilySymbol Symbol { get => symbol; set { symbol = value; ChangeTypeId(value?.Id ?? ElementId.InvalidElementId); } }
    }

    public partial class FamilySymbol
    {
        public Family Family { get; set; }
    }

    public partial class Level
    {
        public double Elevation { get; set; }
    }
}
