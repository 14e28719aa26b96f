// Stand-in for Revit's API (Autodesk.Revit.DB): a polyline of points, as a wire's chamfered geometry gives it
// (the least that ElementExtensions reads; the curves area owns curves). Revit can't be had here.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class PolyLine : GeometryObject
    {
        private readonly List<XYZ> coordinates;

        private PolyLine(IEnumerable<XYZ> coordinates) { this.coordinates = coordinates.ToList(); }

        public static PolyLine Create(IList<XYZ> coordinates) => new PolyLine(coordinates);

        public int NumberOfCoordinates => coordinates.Count;
        public XYZ GetCoordinate(int index) => coordinates[index];
    }
}
