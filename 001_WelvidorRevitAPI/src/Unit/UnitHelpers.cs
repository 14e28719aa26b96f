/*
 * Tells whether a spec can be used as a measurable unit spec.
 */
using Autodesk.Revit.DB;
using AR = Autodesk.Revit;
using AU = Autodesk.Revit.UI;
using ARDB = Autodesk.Revit.DB;
using ARDBE = Autodesk.Revit.DB.Electrical;
using ARDBS = Autodesk.Revit.DB.Structure;
using ARUI = Autodesk.Revit.UI;
using ARDBM = Autodesk.Revit.DB.Mechanical;
using ARDBP = Autodesk.Revit.DB.Plumbing;

namespace Welvidor.RevitAPI.Unit
{
    public static class UnitHelpers
    {
        public static bool IsValidSpec(Autodesk.Revit.DB.ForgeTypeId spec)
        {
            // The null check comes first, so a null spec returns false without reaching UnitUtils.
            return spec!=null && 
                UnitUtils.IsMeasurableSpec(spec);
        }
    }
}
