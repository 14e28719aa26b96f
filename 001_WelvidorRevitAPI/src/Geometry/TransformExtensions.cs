/*
 * Wraps a Revit Transform in a CoordinateSystem by passing it to that type's constructor.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    public static class TransformExtensions
    {
        public static CoordinateSystem CreateSystem(this Autodesk.Revit.DB.Transform trf)
        {
            return new CoordinateSystem(trf);
        }
    }
}
