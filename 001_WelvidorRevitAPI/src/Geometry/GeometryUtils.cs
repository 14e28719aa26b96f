/*
 * Plane and circle math, transform setup, a bounding box for curve loops, line crossings and
 * collection of curves and solids from element geometry. The 3D circle helper places its local
 * point through the SetTransform extension defined here. The line crossing helper relies on
 * CurveExtension.IntersectWith for candidate points.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Geometry
{
    public static class GeometryUtils
    {
        /// <summary>
        /// Builds the box from each curve's start, end, midpoint and tessellated points, so it
        /// covers the sampled points only. An empty loop leaves Min at double.MaxValue and Max at
        /// double.MinValue.
        /// </summary>
        public static BoundingBoxXYZ Get_BoundingBox(CurveLoop curveLoop)
        {
            BoundingBoxXYZ bbXyz = new BoundingBoxXYZ();
            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;

            var curveEnum = curveLoop.GetCurveLoopIterator();
            while (curveEnum.MoveNext())
            {
                var curve = curveEnum.Current;
                //start
                if (curve.Evaluate(0, true).X < minX) minX = curve.Evaluate(0, true).X;
                if (curve.Evaluate(0, true).Y < minY) minY = curve.Evaluate(0, true).Y;
                if (curve.Evaluate(0, true).Z < minZ) minZ = curve.Evaluate(0, true).Z;
                if (curve.Evaluate(0, true).X > maxX) maxX = curve.Evaluate(0, true).X;
                if (curve.Evaluate(0, true).Y > maxY) maxY = curve.Evaluate(0, true).Y;
                if (curve.Evaluate(0, true).Z > maxZ) maxZ = curve.Evaluate(0, true).Z;

                //end
                if (curve.Evaluate(1, true).X < minX) minX = curve.Evaluate(1, true).X;
                if (curve.Evaluate(1, true).Y < minY) minY = curve.Evaluate(1, true).Y;
                if (curve.Evaluate(1, true).Z < minZ) minZ = curve.Evaluate(1, true).Z;
                if (curve.Evaluate(1, true).X > maxX) maxX = curve.Evaluate(1, true).X;
                if (curve.Evaluate(1, true).Y > maxY) maxY = curve.Evaluate(1, true).Y;
                if (curve.Evaluate(1, true).Z > maxZ) maxZ = curve.Evaluate(1, true).Z;

                //mid
                if (curve.Evaluate(0.5, true).X < minX) minX = curve.Evaluate(0.5, true).X;
                if (curve.Evaluate(0.5, true).Y < minY) minY = curve.Evaluate(0.5, true).Y;
                if (curve.Evaluate(0.5, true).Z < minZ) minZ = curve.Evaluate(0.5, true).Z;
                if (curve.Evaluate(0.5, true).X > maxX) maxX = curve.Evaluate(0.5, true).X;
                if (curve.Evaluate(0.5, true).Y > maxY) maxY = curve.Evaluate(0.5, true).Y;
                if (curve.Evaluate(0.5, true).Z > maxZ) maxZ = curve.Evaluate(0.5, true).Z;

                //along the curve, so that an arc's extremes count too
                foreach (var pt in curve.Tessellate())
                {
                    if (pt.X < minX) minX = pt.X;
                    if (pt.Y < minY) minY = pt.Y;
                    if (pt.Z < minZ) minZ = pt.Z;
                    if (pt.X > maxX) maxX = pt.X;
                    if (pt.Y > maxY) maxY = pt.Y;
                    if (pt.Z > maxZ) maxZ = pt.Z;
                }
            }

            bbXyz.Min = new XYZ(minX, minY, minZ);
            bbXyz.Max = new XYZ(maxX, maxY, maxZ);

            return bbXyz;
        }

        /// <summary>
        /// Dot product of the plane normal with the vector from the plane origin, positive on the
        /// side the normal points to; e.g. origin (0,0,0), normal (0,0,1) and point (1,2,3) give 3.
        /// </summary>
        public static double SignedDistanceTo(Plane plane, XYZ point)
        {
            var v = point - plane.Origin;
            return plane.Normal.DotProduct(v);
        }

        /// <summary>
        /// The angle is in degrees, counterclockwise from the U axis; e.g. cp (1,1), radius 2 and
        /// 90 degrees give about (1,3).
        /// </summary>
        public static UV PointInCircle(UV cp, double radius, double angleDeg)
        {
            var angleRad = angleDeg / 180 * Math.PI;
            var cos = Math.Cos(angleRad);
            var sin = Math.Sin(angleRad);
            // point on circle in standard position
            var point = new UV(cos, sin);
            point = point.Multiply(radius);
            // and displaced to position
            return cp.Add(point);
        }

        /// <summary>
        /// radius is a vector whose length sets the circle radius and whose direction marks angle
        /// zero, while normal becomes the local Z axis. The point is built in a local XY plane and
        /// mapped through a transform at cp; e.g. cp at the origin, radius (2,0,0), normal (0,0,1)
        /// and 90 degrees give about (0,2,0).
        /// </summary>
        public static XYZ PointInCircle3D(XYZ cp, XYZ radius, XYZ normal, double angleDeg)
        {
            var angleRad = angleDeg / 180 * Math.PI;
            var cos = Math.Cos(angleRad);
            var sin = Math.Sin(angleRad);
            // point on circle in standard position
            var pointOnCircle = new XYZ(cos, sin, 0d);
            pointOnCircle = pointOnCircle.Multiply(radius.GetLength());

            var trf = Transform.Identity;
            trf.SetTransform(cp, radius.Normalize(), normal);
            return trf.OfPoint(pointOnCircle);
        }

        /// <summary>
        /// Overwrites the transform's origin and all three bases; X and Z are stored as given and Y
        /// is derived from them.
        /// </summary>
        public static void SetTransform(this Transform trf, XYZ origin, XYZ basisX, XYZ basisZ)
        {
            if (origin == null || basisX == null || basisZ == null)
                throw new ArgumentNullException("Parameter value cannot be null", "origin/basisX/basisZ");
            // Parallel bases would give a zero cross product, leaving no Y axis to derive.
            if (basisX.IsAlmostEqualTo(basisZ) || basisX.IsAlmostEqualTo(basisZ.Negate()))
                throw new ArgumentException("Given basis vectors cannot be parallel.");

            // set
            trf.Origin = origin;
            trf.BasisX = basisX;
            trf.BasisZ = basisZ;
            // Negating X cross Z gives Z cross X, which keeps the frame right-handed; X (1,0,0)
            // and Z (0,0,1) give Y (0,1,0).
            trf.BasisY = basisX.CrossProduct(basisZ).Normalize().Negate();
        }

        /// <summary>
        /// Make Sure Lines Are 2D Only
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public static XYZ GetIntersectionPoint(Line l1, Line l2)
        {
            // Only l1's extent is checked. For a bound l1 a crossing counts only when it lies more
            // than 0.0001 from both ends, and an unbound l1 takes the first point. Null comes back
            // when nothing qualifies.
            var intersections = CurveExtension.IntersectWith(l1, l2);
            if (intersections != null)
            {
                foreach (var item in intersections)
                {
                    if (l1.IsBound)
                    {
                        var distanceFromEndpoint0 = item.DistanceTo(l1.GetEndPoint(0));
                        var distanceFromEndpoint1 = item.DistanceTo(l1.GetEndPoint(1));
                        // For a point on l1 the two distances sum to its length, so each clause
                        // alone already excludes points within 0.0001 of either end; e.g. on a
                        // line of length 10, distance 0.00005 from end 0 fails both clauses.
                        if ((distanceFromEndpoint0 > 0.0001 && distanceFromEndpoint0 < l1.Length - 0.0001) || 
                            (distanceFromEndpoint1 > 0.0001 && distanceFromEndpoint1 < l1.Length - 0.0001))
                            return item;
                    }
                    else
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends to the caller's existing containers and descends into each nested
        /// GeometryInstance through its instance geometry; geometry that is neither curve, solid
        /// nor instance is ignored.
        /// </summary>
        public static void CurvesAndSolidsFromInstance(GeometryElement geomElement,
            ref CurveArray curves, ref List<Solid> solids, bool isInstanceGeomtery = true)
        {
            if (isInstanceGeomtery)
            {
                geomElement = geomElement.GetTransformed(Transform.Identity);
            }

            foreach (var geomObj in geomElement)
            {
                var curve = geomObj as Curve;
                if (curve != null)
                {
                    curves.Append(curve);
                    continue;
                }

                var solid = geomObj as Solid;
                if (solid != null)
                {
                    solids.Add(solid);
                    continue;
                }

                var geomInstance = geomObj as GeometryInstance;
                if (geomInstance != null)
                {
                    var geomElem = geomInstance.GetInstanceGeometry();
                    // isInstanceGeomtery is not passed on, so every nested level takes the default
                    // true.
                    GeometryUtils.CurvesAndSolidsFromInstance(geomElem, ref curves, ref solids);
                }
            }
        }
    }
}
