/*
 * Tests points against a Revit Solid: locating the planar face a point lies on with a given
 * normal, finding any face the point lies on, and judging whether a point is inside. The face
 * tests project the point onto each face and accept a face only when the projection lands within
 * CYRALIAConnectConsts.Eps of the original point, returning the first match in the solid's face
 * order.
 */
using Autodesk.Revit.DB;
using Welvidor.RevitAPI.Element;
using System;
using System.Linq;

namespace Welvidor.RevitAPI.Geometry
{
    public static class SolidExtensions
    {
        public static PlanarFace PlanarFaceAt(this Solid solid, XYZ point, XYZ normal, bool allowFlippedFace = true)
        {
            foreach (Face f in solid.Faces)
            {
                PlanarFace pf = f as PlanarFace;
                if (pf == null)
                {
                    //skip not planar faces
                    continue;
                }

                var intersectionResult = pf.Project(point);

                //Projection returns null if no valid result
                if (intersectionResult == null)
                {
                    continue;
                }

                //Check if the face contains the point
                var uvPointTest = pf.IsInside(intersectionResult.UVPoint);

                //Check if the intersection on face is our point
                var coordPointTest = intersectionResult.XYZPoint.DistanceTo(point) < CYRALIAConnectConsts.Eps;

                //Check if the normal is OK
                var normalTest = normal.IsAlmostEqualTo(pf.FaceNormal, 1e-6);

                // With allowFlippedFace, a face whose normal points exactly the opposite way also
                // matches, so a normal of (0,0,1) accepts faces with normal (0,0,1) or (0,0,-1).
                if (allowFlippedFace)
                {
                    normalTest |= normal.Negate().IsAlmostEqualTo(pf.FaceNormal, 1e-6);
                }

                if (uvPointTest && coordPointTest && normalTest)
                {
                    //The face is PlanarFace and the point is on it.
                    return pf;
                }
            }

            return null;
        }

        public static bool IsPointOnSolid(this Solid solid, XYZ point, out Face intersectedFace, out UV faceUVPointAtIntersection, Func<Face, bool> faceFilter = null)
        {
            intersectedFace = null;
            faceUVPointAtIntersection = null;

            // A null faceFilter admits every face; both out values stay null when false is
            // returned.
            var faces = (from f in solid.Faces.Cast<Face>()
                         where faceFilter?.Invoke(f) ?? true
                         select f);

            foreach (var face in faces)
            {
                var intersectionResult = face.Project(point);
                if (intersectionResult != null && intersectionResult.XYZPoint.DistanceTo(point) < CYRALIAConnectConsts.Eps)
                {
                    faceUVPointAtIntersection = intersectionResult.UVPoint;
                    intersectedFace = face;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// solid.IntersectWithCurve and checking if the number of inside and outside segments is even and > 0 then the point is inside
        /// </summary>
        public static bool IsPointInsideSolid(this Solid solid, XYZ point)
        {
            Line line = Line.CreateBound(point, point.Add(XYZ.BasisX.Multiply(1000)));

            SolidCurveIntersectionOptions insideOptions = new SolidCurveIntersectionOptions();
            insideOptions.ResultType = SolidCurveIntersectionMode.CurveSegmentsInside;

            SolidCurveIntersectionOptions outsideOptions = new SolidCurveIntersectionOptions();
            outsideOptions.ResultType = SolidCurveIntersectionMode.CurveSegmentsOutside;

            var insideIntersection = solid.IntersectWithCurve(line, insideOptions);
            var outsideIntersection = solid.IntersectWithCurve(line, outsideOptions);

            int intersectionsCount = insideIntersection.SegmentCount + outsideIntersection.SegmentCount;

            // The sum of both segment counts decides the result: a sum of 2 returns true, while 0
            // or an odd count such as 1 or 3 returns false.
            if (intersectionsCount != 0 && intersectionsCount % 2 == 0)
            {
                return true;
            }

            return false;
        }
    }
}
