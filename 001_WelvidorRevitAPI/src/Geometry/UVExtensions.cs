/*
 * Parallel tests on UV vectors that treat same and opposite directions alike, plus a lift of a UV
 * into 3D at a chosen Z.
 */
using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Geometry
{
    public static class UVExtensions
    {
        public static bool IsParallelTo(this UV uv, UV other)
        {
            UV normUv = uv.Normalize();
            UV otherNormUv = other.Normalize();

            if (normUv.IsAlmostEqualTo(otherNormUv))
                return true;
            // Opposite directions count as parallel, so (1,0) and (-2,0) return true once both are
            // normalized to unit length.
            if (normUv.IsAlmostEqualTo(otherNormUv.Negate()))
                return true;
            return false;
        }

        public static bool IsParallelTo(this UV uv, UV other, double tolerance)
        {
            UV normUv = uv.Normalize();
            UV otherNormUv = other.Normalize();

            if (normUv.IsAlmostEqualTo(otherNormUv, tolerance))
                return true;
            if (normUv.IsAlmostEqualTo(otherNormUv.Negate(), tolerance))
                return true;
            return false;
        }


        public static XYZ ToXYZ(this UV uv, double z = 0)
        {
            return new XYZ(uv.U, uv.V, z);
        }
    }
}
