using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Geometry
{
    using Document = Autodesk.Revit.DB.Document;

    public static class PlaneExtension
    {
        public static Plane Create(XYZ normal, XYZ point, Document doc)
        {
            return Create(normal, point);
        }


        /// <summary>
        /// plane.Create faild with element with rotation, so use plane.CreateByNormalAndOrigin
        /// https://forums.autodesk.com/t5/revit-api-forum/simple-way-to-create-a-plane-perpendicular-to-an-element-s/td-p/8654670
        /// </summary>
        public static Plane Create(XYZ normal, XYZ point)
        {
            return Plane.CreateByNormalAndOrigin(normal, point);
        }

        /// <summary>
        /// Orthogonal projection along the plane normal. Dividing by a² + b² + c² keeps it right
        /// for a normal that is not unit length. Example: origin (0, 0, 1), normal (0, 0, 2), point
        /// (3, 4, 5): d = -2 and t = (10 - 2) / 4 = 2, so z = 5 - 2 × 2 = 1 and the result is (3,
        /// 4, 1).
        /// </summary>
        public static XYZ ProjectTo(this Plane plane, XYZ point)
        {
            if (plane == null)
            {
                throw new ArgumentNullException(nameof(plane));
            }

            if (point == null)
            {
                throw new ArgumentNullException(nameof(point));
            }

            /// https://www.javatpoint.com/projection-of-a-point-on-a-plane-formula
            /// x = x1 + l * t
            /// y = y1 + m * t 
            /// z = z1 + n * t
            /// a*x + b*y + c*z + d = 0
            /// (x1 + l * t) * a + (y1 + m * t) * b + (z1 + n * t) * c + d = 0
            /// ((x1 + l * t) * a + (y1 + m * t) * b + (z1 + n * t) * c) / (a^2 + b^2 + c^2) = 0

            double x1 = point.X;
            double y1 = point.Y;
            double z1 = point.Z;

            double a = plane.Normal.X;
            double b = plane.Normal.Y;
            double c = plane.Normal.Z;

            double d = -(plane.Origin.X * a + plane.Origin.Y * b + plane.Origin.Z * c);

            double l = a;
            double m = b;
            double n = c;

            double t = (a * x1 + b * y1 + c * z1 + d) / (a * a + b * b + c * c);

            // t is the point's offset along the normal, measured in normal lengths, so subtracting
            // it moves the point back onto the plane.
            double x = x1 - l * t;
            double y = y1 - m * t;
            double z = z1 - n * t;


            return new XYZ(x, y, z);
        }


        /// <summary>
        /// http://www.revitapidocs.com/2015/04657ef0-6eae-08c6-c812-47378d4fa89f.htm
        /// https://knowledge.autodesk.com/support/revit-products/getting-started/caas/CloudHelp/cloudhelp/2017/ENU/Revit-Geometry/files/GUID-9239E4C5-BDDB-4B0B-8ED0-C6273B7B9077-htm.html
        /// </summary>
        public static XYZ Intersect(this Plane plane, Line l)
        {
            // Treats l as infinite through l.Origin along l.Direction, so the point may lie beyond
            // a bound line's ends; a line lying in the plane also gives null. Example: plane
            // through (0, 0, 2) with normal (0, 0, 1), line from (0, 0, 0) along +Z: 2 / 1 = 2
            // gives (0, 0, 2).
            double normalDotLineOrigin = plane.Origin.Subtract(l.Origin).DotProduct(plane.Normal);
            double normalDotLine = l.Direction.DotProduct(plane.Normal);

            // exclude the parallel case
            if (Math.Abs(normalDotLine) < 0.000001)
            {
                return null;
            }

            normalDotLineOrigin /= normalDotLine;
            return l.Direction.Multiply(normalDotLineOrigin).Add(l.Origin);
        }
    }
}
