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
    /// <summary>
    /// Helper APIs to get spec and unittypeId of a parameter.
    /// </summary>
    public class ParameterHelpers
    {
        /// <summary>
        /// get unittypeId of Parameter
        /// </summary>
        /// <param name="p">Parameter</param>
        /// <returns>ForgeTypeId for unit of pararameter</returns>
        public static ForgeTypeId GetUnitTypeId(Autodesk.Revit.DB.Parameter p)
        {
            // p must not be null, because the call is made on it directly.
            return p.GetUnitTypeId();
        }

        /// <summary>
        /// Get spec of given parameter. It is important to note that
        /// this gives the datatype of the parameter
        /// </summary>
        /// <param name="d">Difinition</param>
        /// <returns>ForgeTypeId</returns>
        public static ForgeTypeId GetSpecTypeId(Definition d)
        {
            // Takes the Definition, not the Parameter; for a parameter, pass p.Definition.
            return d.GetDataType();
        }
    }
}
