using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Geometry
{
    public static class XYZExtensions
    {
        /// <summary>
        /// All three components are converted with the same unit.
        /// </summary>
        public static XYZ ToInternalUnits(this XYZ xyz, ForgeTypeId from)
        {
            return new XYZ(UnitUtils.ConvertToInternalUnits(xyz.X, from), UnitUtils.ConvertToInternalUnits(xyz.Y, from), UnitUtils.ConvertToInternalUnits(xyz.Z, from));
        }

        public static XYZ FromInternalUnits(this XYZ xyz, ForgeTypeId to)
        {
            return new XYZ(UnitUtils.ConvertFromInternalUnits(xyz.X, to), UnitUtils.ConvertFromInternalUnits(xyz.Y, to), UnitUtils.ConvertFromInternalUnits(xyz.Z, to));
        }

        /// <summary>
        /// Z is simply dropped; no projection along any other direction is applied.
        /// </summary>
        public static UV ToUV(this XYZ xyz)
        {
            return new UV(xyz.X, xyz.Y);
        }

        public static XYZ ToXy(this XYZ xyz)
        {
            return new XYZ(xyz.X, xyz.Y, 0);
        }

        /// <summary>
        /// Opposite directions count as parallel. This overload uses IsAlmostEqualTo's default
        /// tolerance; the next one takes the caller's tolerance.
        /// </summary>
        public static bool IsParallelTo(this XYZ xyz, XYZ other)
        {
            XYZ normXyz = xyz.Normalize();
            XYZ otherNormXyz = other.Normalize();

            if (normXyz.IsAlmostEqualTo(otherNormXyz))
                return true;
            if (normXyz.IsAlmostEqualTo(otherNormXyz.Negate()))
                return true;
            return false;
        }

        public static bool IsParallelTo(this XYZ xyz, XYZ other, double tolerance)
        {
            XYZ normXyz = xyz.Normalize();
            XYZ otherNormXyz = other.Normalize();

            if (normXyz.IsAlmostEqualTo(otherNormXyz, tolerance))
                return true;
            if (normXyz.IsAlmostEqualTo(otherNormXyz.Negate(), tolerance))
                return true;
            return false;
        }

        /// <summary>
        /// https://forums.autodesk.com/t5/revit-api-forum/transforming-a-point-from-host-coords-to-linked-file-coords/td-p/6786829
        /// </summary>
        public static XYZ TransformTo(this XYZ pt, Transform tr, bool isRotationalOnly = false)
        {
            // Uses the inverse, so TransformTo(tr) undoes TransformFrom(tr) and returns the
            // original point.
            return pt.TransformFrom(tr.Inverse, isRotationalOnly);
        }

        /// <summary>
        /// Computes p' = x*BasisX + y*BasisY + z*BasisZ + Origin.
        /// </summary>
        public static XYZ TransformFrom(this XYZ pt, Transform tr, bool isRotationalOnly = false)
        {
            double x1 = pt.X;
            double y1 = pt.Y;
            double z1 = pt.Z;

            XYZ basisX = tr.get_Basis(0);
            XYZ basisY = tr.get_Basis(1);
            XYZ basisZ = tr.get_Basis(2);
            
            XYZ origin = tr.Origin;
            
            // Without the origin only the basis is applied, which suits directions rather than
            // positions.
            if (isRotationalOnly)
                origin = XYZ.Zero;

            double x2 = (x1 * basisX.X) + (y1 * basisY.X) + (z1 * basisZ.X) + origin.X;
            double y2 = (x1 * basisX.Y) + (y1 * basisY.Y) + (z1 * basisZ.Y) + origin.Y;
            double z2 = (x1 * basisX.Z) + (y1 * basisY.Z) + (z1 * basisZ.Z) + origin.Z;

            return new XYZ(x2, y2, z2);
        }

        /// <summary>
        /// Both points are flattened to Z = 0 before measuring, so height difference never counts.
        /// </summary>
        public static double DistanceToXY(this XYZ pt1, XYZ pt2)
        {
            XYZ v1, v2;

            if (pt1.Z != 0)
                v1 = new XYZ(pt1.X, pt1.Y, 0);
            else
                v1 = pt1;

            if (pt2.Z != 0)
                v2 = new XYZ(pt2.X, pt2.Y, 0);
            else
                v2 = pt2;

            return v1.DistanceTo(v2);
        }

        /// <param name="source">    the point to be rotated.</param>
        /// <param name="rotationOrigin">    the origin of the rotation.</param>
        /// <param name="planeNormal">The normal of the plane on which we want to rotate the point</param>
        /// <param name="angle">    the rotation angle* 180 / Math.PI gives degrees</param>
        public static XYZ RotateOnPlane(this XYZ source, XYZ rotationOrigin, XYZ planeNormal, double angle, bool clockWise)
        {
            // reverse if clock wise
            if (clockWise)
            {
                // Only one full turn is subtracted later, so magnitudes up to 3π end within [-π,
                // π]. Example: 3π/2 becomes 3π/2 - 2π = -π/2, the same final position.
                angle = -angle;
            }
            // check if the angle goes beyond half a turn
            if (Math.Abs(angle) > Math.PI)
            {
                // then rotate the other way round by the rest of the turn
                angle -= Math.Sign(angle) * 2 * Math.PI;
            }
            // look down on the defined XYZ normal raidal line derived in the directional vector of (xyz)
            Transform rotationTransform = Transform.CreateRotationAtPoint(planeNormal, angle, rotationOrigin);

            // so TransformTo anchored at the rotation origin and move to specified angle by rotating in the plane of the normal XYZ angle as defined and remeasure
            // the coordinates relative to that "final" position as we need the remapped XYZ coordinates of the point on the "rotated" plane
            // (since we are now on the ending rotated plane so to speak)
            return source.TransformTo(rotationTransform);
        }
    }
}
