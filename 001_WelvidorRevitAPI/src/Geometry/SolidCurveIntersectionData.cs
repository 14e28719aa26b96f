using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// Point where a curve crosses a face of a solid, with the curve's end point on the inner side of that face
    /// </summary>
    public class SolidCurveIntersectionData
    {
        public SolidCurveIntersectionData(XYZ point, Face faceAtIntersection, XYZ recessCurveEndPoint)
        {
            Point = point;
            FaceAtIntersection = faceAtIntersection;
            RecessCurveEndPoint = recessCurveEndPoint;
        }

        public XYZ Point { get; }

        public Face FaceAtIntersection { get; }

        /// <summary>
        /// The line's start point when the line runs along the face normal, its end point
        /// otherwise.
        /// </summary>
        public XYZ RecessCurveEndPoint { get; }
    }

    public static class SolidCurveIntersectionExtension
    {
        /// <summary>
        /// Points where a line crosses the planar faces of a solid (a point on an edge counted once);
        /// within the line's ends when bounded, else along the whole line
        /// </summary>
        public static List<SolidCurveIntersectionData> Intersection(this Solid solid, Line line, bool bounded, Func<Face, bool> faceFilter)
        {
            var intersections = new List<SolidCurveIntersectionData>();
            foreach (Face f in solid.Faces)
            {
                // Only planar faces are tested; a null faceFilter keeps all of them.
                if (f is not PlanarFace pf || !(faceFilter?.Invoke(f) ?? true))
                {
                    continue;
                }

                // A line parallel to the face's plane is skipped, even one lying in it.
                double along = pf.FaceNormal.DotProduct(line.Direction);
                if (Math.Abs(along) < 1e-9)
                {
                    continue;
                }

                // t is where the line meets the face's plane. The 1e-9 slack keeps hits that fall
                // exactly at the line's ends.
                double t = pf.FaceNormal.DotProduct(pf.Origin - line.Origin) / along;
                if (bounded && (t < line.GetEndParameter(0) - 1e-9 || t > line.GetEndParameter(1) + 1e-9))
                {
                    continue;
                }

                // Project yields null when the plane point cannot be projected onto the face,
                // which drops hits outside it. The 1e-9 test keeps a point on a shared edge once,
                // for the first face in solid.Faces order.
                IntersectionResult hit = pf.Project(line.Evaluate(t, false));
                if (hit is null || intersections.Any(i => i.Point.IsAlmostEqualTo(hit.XYZPoint, 1e-9)))
                {
                    continue;
                }

                // The line leaves the solid through a face whose normal it follows: its start lies on the inner side
                intersections.Add(new SolidCurveIntersectionData(hit.XYZPoint, f, line.GetEndPoint(along > 0 ? 0 : 1)));
            }
            // Order follows solid.Faces, not position along the line; the list is empty when
            // nothing is hit.
            return intersections;
        }
    }
}
