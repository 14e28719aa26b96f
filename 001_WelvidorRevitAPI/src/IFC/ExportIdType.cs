/*
 * IFC export id kinds bound to fixed negative values: Project -16, Site -14, Building -15.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;

namespace Welvidor.RevitAPI.Ifc
{
    public enum ExportIdType
    {
        Project = -16,
        Site = -14,
        Building = -15
    }
}
