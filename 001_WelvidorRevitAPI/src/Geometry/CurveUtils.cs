/*
 * Creates a detail curve in a view styled after a LineStyle, and picks which intersection point of
 * two curves lies closest to a reference point.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Geometry
{
    using View = Autodesk.Revit.DB.View;

    public static class CurveUtils
    {
        
        public static DetailCurve CreateNewDetailCurve(View view, Curve curve, LineStyle ls, bool overrideStyle = false)
        {
            DetailCurve dc = view.Document.Create.NewDetailCurve(view, curve);
            // Styling runs through LineStyleUtils under the Lines category; with overrideStyle
            // false, an existing subcategory of the same name keeps its current settings.
            GraphicsStyle gs = LineStyleUtils.CreateGraphicsStyle(view.Document, BuiltInCategory.OST_Lines, ls, overrideStyle);
            dc.LineStyle = gs;

            return dc;
        }

        /// <summary>
        /// SpatialAccess
        /// </summary>
        public static XYZ NearestIntersection(Curve curve1, Curve curve2, XYZ refPoint)
        {
            XYZ result = null;
            IList<XYZ> segEndPoints = curve1.IntersectWith(curve2);

            // A null list gives null, and an empty list also gives null because result is never
            // assigned inside the loop.
            if (segEndPoints != null)
            {
                double minDistance = Double.MaxValue;

                foreach (XYZ p in segEndPoints)
                {
                    var dist = p.DistanceTo(refPoint);

                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        result = p;
                    }
                }

                return result;
            }

            return null;
            
        }

    }
}
