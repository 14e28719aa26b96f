using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;

namespace Welvidor.RevitAPI.Geometry
{
    public static class FaceExtensions
    {
        /// <summary>
        /// Returns true if the passed point is contained by the face, and outputs the projected UV point.
        ///  !!! The default tolerance is 1e-6 !!!
        /// </summary>
        /// <param name="face"></param>
        /// <param name="point"></param>
        /// <param name="projectedUVPoint"></param>
        /// <returns></returns>
        public static bool IsOnFace(this Face face, XYZ point, out UV projectedUVPoint)
        {
            projectedUVPoint = null;
            var ir = face.Project(point);
            // Project returns null when the point's projection misses the face. The UV output then
            // stays null.
            if (ir == null) return false;

            // The distance test is strict, so a point exactly Eps away is off the face.
            var onFace = (ir.XYZPoint.DistanceTo(point) < CYRALIAConnectConsts.Eps);
            // The UV point is output even when the point is off the face.
            projectedUVPoint = ir.UVPoint;
            return onFace;
        }
    }
}
