using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// ProjectUV from FaceExtensions does not require a parameter from the revit
    /// the idea is the following: create 2 points of both curves which are near to the intersection point (only a little bit on the line.
    /// then call this function with the curve point and direction.
    /// </summary>
    public class PointAndDir
    {
        public PointAndDir(XYZ point, XYZ direction)
        {
            if (point == null)
            {
                throw new ArgumentException("point is null");
            }

            if (direction == null || direction.IsZeroLength())
            {
                throw new ArgumentException("direction is null or invalid");
            }

            this.point = point;
            // The direction is stored normalized, so Direction always has unit length. A
            // zero-length vector is rejected before this because it has no direction to normalize.
            this.direction = direction.Normalize();
        }

        private XYZ point;
        private XYZ direction;



        public XYZ Point
        {
            get { return point; }
        }

        public XYZ Direction
        {
            get { return direction; }
        }
    }
}
