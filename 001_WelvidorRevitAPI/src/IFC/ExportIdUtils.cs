using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Welvidor.RevitAPI.Element;

namespace Welvidor.RevitAPI.Ifc
{
    using Document = Autodesk.Revit.DB.Document;
    /// <summary>
    /// The ExportIdUtils class defines utility methods to extract the effective
    /// IFC unique export identifier.
    /// </summary>
    public static class ExportIdUtils
    {
        /// <summary>
        /// Use the built-in method in Revit.
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="exportType">IFC Export type</param>
        /// <returns>IFC Export identifier</returns>
        public static Guid GetBuiltInExportId(Document doc, ExportIdType exportType)
        {
            // The export type's numeric value is what is handed to GetExportId as the id.
            var builtinExportId = ElemId.Create((int)exportType);
            return ExportUtils.GetExportId(doc, builtinExportId);
        }

        /// <summary>
        /// Use ProjectInformation parameters for site, building and project.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="exportType">IFC Export type</param>
        /// <returns>IFC Export identifier</returns>
        public static string GetParametricExportId(
            Document document, ExportIdType exportType)
        {
            var projInfo = document.ProjectInformation;
            if (projInfo == null)
            {
                return string.Empty;
            }

            // For example, Site gives the name "IfcSite GUID".
            string ifcGuidParamName = "Ifc" + exportType.ToString() + " GUID";
            var ifcBuiltIn = BuiltInParameter.INVALID;
            // Only Building, Project and Site are supported; any other type throws before a
            // parameter is looked up.
            switch (exportType)
            {
                case ExportIdType.Building:
                    ifcBuiltIn = BuiltInParameter.IFC_BUILDING_GUID;
                    break;

                case ExportIdType.Project:
                    ifcBuiltIn = BuiltInParameter.IFC_PROJECT_GUID;
                    break;

                case ExportIdType.Site:
                    ifcBuiltIn = BuiltInParameter.IFC_SITE_GUID;
                    break;

                default:
                    throw new ArgumentException("Export type not supported", "exportType");
            }

            string exportIdStr = null;
            Autodesk.Revit.DB.Parameter param = projInfo.LookupParameter(ifcGuidParamName);
            exportIdStr = param?.AsString();
            // The named parameter wins. The built-in one is consulted only when the named one is
            // missing or empty.
            if (string.IsNullOrEmpty(exportIdStr)) {
                param = projInfo.get_Parameter(ifcBuiltIn);
                exportIdStr = param?.AsString();
            }

            // Never returns null: an empty string means no id was found.
            return exportIdStr ?? string.Empty;
        }
    }
}
