using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// Box lying along a direction: its length runs along xDir from the centre of its start face,
    /// its width along yDir and its height along xDir x yDir, both centred on that point
    /// </summary>
    public class Box
    {
        private readonly double length;
        private readonly double width;
        private readonly double height;
        private readonly XYZ origin;
        private readonly XYZ xDir;
        private readonly XYZ yDir;

        public Box(double length, double width, double height, XYZ origin, XYZ xDir, XYZ yDir)
        {
            this.length = length;
            this.width = width;
            this.height = height;
            this.origin = origin;
            // Normalising makes length, width and height model distances regardless of the input
            // vectors' magnitudes.
            this.xDir = xDir.Normalize();
            this.yDir = yDir.Normalize();
        }

        /// <summary>
        /// Projects a point onto the nearest face of the box that the projection falls inside
        /// </summary>
        public bool ProjectedPoint(XYZ point, out XYZ projectedPoint, out PlanarFace face)
        {
            projectedPoint = null;
            face = null;
            // A new solid is built on every call.
            foreach (Face f in CreateSolid().Faces)
            {
                IntersectionResult result = f.Project(point);
                // Project returns null when the foot of the point falls outside a face. Otherwise
                // the closest face found so far is kept.
                if (result != null && (projectedPoint is null || result.Distance < point.DistanceTo(projectedPoint)))
                {
                    projectedPoint = result.XYZPoint;
                    // Face stays null for a non-planar face, and the method then returns false.
                    face = f as PlanarFace;
                }
            }
            return face is not null;
        }

        public Solid CreateSolid()
        {
            XYZ w = yDir.Multiply(width / 2);
            // The cross product has unit length only when xDir and yDir are perpendicular.
            // Otherwise the height shrinks by the sine of their angle.
            XYZ h = xDir.CrossProduct(yDir).Multiply(height / 2);
            // Corners run around the profile, so consecutive lines (last back to first) close the
            // loop.
            XYZ[] corners = { origin - w - h, origin + w - h, origin + w + h, origin - w + h };
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < corners.Length; i++)
            {
                loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % corners.Length]));
            }
            // Extrusion starts from the profile at origin, making origin the centre of the start
            // face.
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, xDir, length);
        }
    }
}
