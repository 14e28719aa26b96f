/*
 * Samples curves at evenly spaced normalized parameters and wraps Revit's Curve.Intersect. Callers
 * get either a yes/no overlap test or a list of crossing points with their parameters on both
 * curves. The point-list overloads all funnel into GetIntersectionPoints, which asks for a
 * detailed result and returns null, never an empty list, when nothing usable is found.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Geometry
{
    public static class CurveExtension
    {
        /// <summary>
        /// Returns the points at normalized parameters i/splitCounter for i from startCounter up to
        /// but not including stopCounter; e.g. splitCounter 4, start 1, stop 4 gives parameters
        /// 0.25, 0.5 and 0.75.
        /// </summary>
        public static List<XYZ> ToPoints(this Curve curve, int splitCounter, int startCounter, int stopCounter)
        {
            List<XYZ> lstPt = new List<XYZ>();
            // A stop beyond splitCounter would reach parameters past 1, so such a request yields
            // an empty list.
            if (stopCounter > splitCounter)
            {
                return lstPt;
            }

            // A zero or negative splitCounter also yields an empty list, which avoids dividing by
            // zero.
            if (splitCounter > 0)
            {
                for (int i = startCounter; i < stopCounter; ++i)
                {
                    double position = i * (1d / splitCounter);
                    lstPt.Add(curve.Evaluate(position, true));
                }
            }

            return lstPt;
        }

        /// <summary>
        /// Adds both ends around the interior samples, giving splitCounter + 1 points; splitCounter
        /// 4 gives parameters 0, 0.25, 0.5, 0.75 and 1, and splitCounter 0 or below gives just the
        /// two ends.
        /// </summary>
        public static List<XYZ> ToPoints(this Curve curve, int splitCounter)
        {
            List<XYZ> lstPt = new List<XYZ>
            {
                curve.Evaluate(0, true)
            };
            lstPt.AddRange(ToPoints(curve, splitCounter, 1, splitCounter));
            lstPt.Add(curve.Evaluate(1, true));
            return lstPt;
        }
        /// <summary>
        /// Check if intersect with other curve
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool IntersectsWith(this Curve curve, Curve other)
        {
            if (curve == null) throw new System.ArgumentException("curve is null");
            if (other == null) throw new System.ArgumentException("other is null");
            // The simple option only classifies the relation, and only Overlap counts as
            // intersecting, so every other comparison result gives false.
            var result = curve.Intersect(other, CurveIntersectResultOption.Simple);
            return result != null && result.Result == SetComparisonResult.Overlap;
        }

        /// <summary>
        /// get the intersection points with the right order of the raw points
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static IList<XYZ> IntersectWith(this Curve curve, Curve other) => IntersectWith(curve, other, [SetComparisonResult.Overlap]);
        public static IList<XYZ> IntersectWith(this Curve curve, Curve other, ICollection<SetComparisonResult> acceptedResults)
        {
            var intersections = GetIntersectionPoints(curve, other, acceptedResults);
            if (intersections == null) return null;

            return intersections.Select(ip => ip.Point).ToList();
        }
        /// <summary>
        /// Revit API IntersectWith returns points not in the right order. OverlapResult has the 
        /// correct order of the found intersections points
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static IList<CurveIntersectionPoint> GetIntersectionPoints(this Curve curve, Curve other) => GetIntersectionPoints(curve, other, [SetComparisonResult.Overlap]);
        /// <summary>
        /// acceptedResults lets a caller count comparison results other than Overlap as hits; an
        /// empty collection is rejected like null.
        /// </summary>
        public static IList<CurveIntersectionPoint> GetIntersectionPoints(this Curve curve, Curve other, ICollection<SetComparisonResult> acceptedResults)
        {
            if (curve == null) throw new System.ArgumentException("curve is null");
            if (other == null) throw new System.ArgumentException("other is null");
            if (acceptedResults == null || acceptedResults.Count<=0) throw new System.ArgumentException("acceptedResults is null");

            // The detailed option is what makes Revit fill the overlap records that carry points
            // and parameters.
            var result = curve.Intersect(  other, CurveIntersectResultOption.Detailed);

            if (result == null) return null;
            if (!acceptedResults.Contains(result.Result)) return null;

            var overlaps = result.GetOverlaps();
            if (overlaps == null || overlaps.Count <= 0) return null;

            // The list is created lazily, so when every overlap lacks a point the method returns
            // null instead of an empty list.
            List<CurveIntersectionPoint> list = null;
            foreach (var op in overlaps)
            {
                if (op == null) continue;

                var p = op.Point;
                if (p == null) continue;

                
                if (list == null) list = new List<CurveIntersectionPoint>(overlaps.Count);
                
                // Each entry keeps the point with its parameter on this curve and on the other
                // curve, in the order Revit lists the overlaps.
                list.Add(new CurveIntersectionPoint(p, op.FirstParameter, op.SecondParameter));
            }
            return list;
        }
    }
}
