using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Geometry
{
    public static class BoundingBoxUtils
    {
        /// <summary>
        /// The box around the elements' boxes in the view (the model boxes when the view is null),
        /// or null when no element has one.
        /// </summary>
        public static BoundingBox BoundingBoxOfElements(Autodesk.Revit.DB.View view, List<Autodesk.Revit.DB.Element> elements)
        {
            BoundingBox result = null;
            foreach (Autodesk.Revit.DB.Element elem in elements)
            {
                // Null elements and elements without a box are skipped. A non-null view gives the
                // per-view box.
                BoundingBoxXYZ bb3D = elem?.get_BoundingBox(view);
                if (bb3D == null)
                {
                    continue;
                }

                BoundingBox bb = new BoundingBox(bb3D);
                // The first box is taken as is, then grown per axis. An empty list, or one where
                // no element has a box, returns null.
                result = result == null ? bb : new BoundingBox(
                    new XYZ(System.Math.Min(result.MinX, bb.MinX), System.Math.Min(result.MinY, bb.MinY), System.Math.Min(result.MinZ, bb.MinZ)),
                    new XYZ(System.Math.Max(result.MaxX, bb.MaxX), System.Math.Max(result.MaxY, bb.MaxY), System.Math.Max(result.MaxZ, bb.MaxZ)));
            }
            return result;
        }
    }
}
