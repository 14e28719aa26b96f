using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// Intersection point of two curves with its raw parameter on each curve
    /// </summary>
    public class CurveIntersectionPoint
    {
        /// <summary>
        /// The parameters are not normalised, so each depends on its own curve's parametrisation.
        /// </summary>
        public CurveIntersectionPoint(XYZ point, double firstParameter, double secondParameter)
        {
            Point = point;
            FirstParameter = firstParameter;
            SecondParameter = secondParameter;
        }

        public XYZ Point { get; }

        public double FirstParameter { get; }

        public double SecondParameter { get; }
    }
}
