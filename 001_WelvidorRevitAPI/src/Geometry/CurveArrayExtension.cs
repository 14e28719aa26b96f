using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// Extensions for <see cref="CurveArray" />.
    /// </summary>
    public static class CurveArrayExtension
    {
        /// <summary>
        /// True if the location curve meets any curve of the array
        /// </summary>
        public static bool IsIntersecting(this CurveArray curveArray, LocationCurve locationCurve)
        {
            foreach (Curve curve in curveArray)
            {
                // Any result other than Disjoint counts, including overlap. An empty array returns
                // false.
                if (curve.Intersect(locationCurve.Curve) != SetComparisonResult.Disjoint)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
