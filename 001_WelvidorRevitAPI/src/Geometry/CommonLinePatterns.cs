/*
 * Named line patterns, with Undefined as the zero value.
 */
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.Geometry
{
    public enum CommonLinePatterns
    {
        Undefined,
        Dash,
        DashDot,
        Solid
    }
}
