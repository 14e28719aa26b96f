/*
 * Exposes a family size table column's spec as a static call on the column.
 */
using Autodesk.Revit.DB;
using AR = Autodesk.Revit;
using AU = Autodesk.Revit.UI;
using ARDB = Autodesk.Revit.DB;
using ARDBE = Autodesk.Revit.DB.Electrical;
using ARDBS = Autodesk.Revit.DB.Structure;

namespace Welvidor.RevitAPI.Unit
{
    public static class FamilySizeTableHelpers
    {
        public static ForgeTypeId GetSpecTypeId(FamilySizeTableColumn fstc)
        {
            // A null column fails here, since nothing checks it first.
            return fstc.GetSpecTypeId();
        }
    }
}
