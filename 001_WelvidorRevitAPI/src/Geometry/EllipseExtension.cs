/*
 * Thin wrapper that forwards every argument unchanged to Ellipse.CreateCurve, so Revit's own rules
 * for axes and parameter range apply.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    public static class EllipseExtension
    {
        public static Curve Create(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            return Ellipse.CreateCurve(center, xRadius, yRadius, xAxis, yAxis, startParameter, endParameter);
        }
    }
}
