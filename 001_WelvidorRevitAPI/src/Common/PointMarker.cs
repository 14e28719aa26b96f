/*
 * Draws a full circle as a detail curve around a point in the given view; 3D views get no circle,
 * and the method returns null.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Common
{
    using View = Autodesk.Revit.DB.View;

    public class PointMarker
    {
        View view;

        public PointMarker(View pointView)
        {
            view = pointView;
        }

        public DetailCurve DrawCirle(XYZ point, double radius_mm, bool createTransaction)
        {
            var doc = view.Document;
            if (view.ViewType != ViewType.ThreeD)
            {
                using (var t = new Transaction(doc, "create circle"))
                {
                    // With createTransaction false the transaction is never started, so the caller
                    // must already have one open on the document.
                    if (createTransaction)
                        t.Start();
                    var radius = UnitUtils.ConvertToInternalUnits(radius_mm, UnitTypeId.Millimeters);
                    // The arc spans 0 to 2π in the view plane set by RightDirection and
                    // UpDirection, and its radius has already been converted from millimetres to
                    // internal feet, so 304.8 mm gives 1.
                    var arc = Arc.Create(point, radius, 0, 2 * System.Math.PI, view.RightDirection, view.UpDirection);
                    var circle = doc.Create.NewDetailCurve(view, arc);
                    if (createTransaction)
                        t.Commit();
                    return circle;
                }
            }
            return null;
        }
    }
}
