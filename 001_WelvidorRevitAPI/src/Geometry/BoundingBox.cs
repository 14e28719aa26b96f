using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// An axis-aligned box in model coordinates.
    /// </summary>
    public class BoundingBox
    {
        /// <summary>
        /// The box spanned by two points, in any order.
        /// </summary>
        public BoundingBox(XYZ pt1, XYZ pt2)
        {
            // Coordinates are sorted per axis, so Min <= Max even for mixed corners: (0,5,0) and
            // (3,1,2) give Min (0,1,0) and Max (3,5,2).
            Min = new XYZ(System.Math.Min(pt1.X, pt2.X), System.Math.Min(pt1.Y, pt2.Y), System.Math.Min(pt1.Z, pt2.Z));
            Max = new XYZ(System.Math.Max(pt1.X, pt2.X), System.Math.Max(pt1.Y, pt2.Y), System.Math.Max(pt1.Z, pt2.Z));
        }

        /// <summary>
        /// The box around a Revit box, its transform applied.
        /// </summary>
        public BoundingBox(BoundingBoxXYZ bb) : this(bb.Min, bb.Max)
        {
            // Revit box Min/Max lie in the box's own system. Mapping them to the model gives the
            // enclosing axis-aligned box, which can be larger: a rotated unit square becomes about
            // 1.414 wide.
            if (bb.Transform != null)
            {
                BoundingBox inModel = BoundingBoxInCs(bb.Transform);
                Min = inModel.Min;
                Max = inModel.Max;
            }
        }

        public XYZ Min { get; private set; }
        public XYZ Max { get; private set; }

        public double MinX => Min.X;
        public double MinY => Min.Y;
        public double MinZ => Min.Z;
        public double MaxX => Max.X;
        public double MaxY => Max.Y;
        public double MaxZ => Max.Z;

        /// <summary>
        /// The eight corners of the box.
        /// </summary>
        public List<XYZ> CornerPoints()
        {
            // Bottom four corners come first, then the top four, each level going around the
            // rectangle.
            List<XYZ> pts = new List<XYZ>(8);
            foreach (double z in new[] { MinZ, MaxZ })
            {
                pts.Add(new XYZ(MinX, MinY, z));
                pts.Add(new XYZ(MaxX, MinY, z));
                pts.Add(new XYZ(MaxX, MaxY, z));
                pts.Add(new XYZ(MinX, MaxY, z));
            }
            return pts;
        }

        /// <summary>
        /// The axis-aligned box around this box's corners mapped by the transform.
        /// </summary>
        public BoundingBox BoundingBoxInCs(Transform transform)
        {
            // Every corner is mapped before taking extremes, so the result encloses the whole
            // transformed box.
            List<XYZ> pts = CornerPoints().Select(transform.OfPoint).ToList();
            return new BoundingBox(
                new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)),
                new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)));
        }

        /// <summary>
        /// Whether the point is inside the box or on its border.
        /// </summary>
        public bool IsPointInBoundingBox(XYZ pt)
        {
            // Bounds are inclusive and no tolerance is applied.
            return pt.X >= MinX && pt.X <= MaxX && pt.Y >= MinY && pt.Y <= MaxY && pt.Z >= MinZ && pt.Z <= MaxZ;
        }

        /// <summary>
        /// Whether the two boxes overlap or touch.
        /// </summary>
        public bool Intersects(BoundingBox other)
        {
            // Touching faces count as intersecting.
            return other.MinX <= MaxX && other.MaxX >= MinX && other.MinY <= MaxY && other.MaxY >= MinY
                && other.MinZ <= MaxZ && other.MaxZ >= MinZ;
        }
    }
}
