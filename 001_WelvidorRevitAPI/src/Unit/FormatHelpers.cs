using System.Linq;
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
    /// This class contails methods for getting, setting and
    /// formatting units.
    /// </summary>
    public class FormatHelpers
    {
        /// <summary>
        /// Thin wrappers over FormatOptions; a null fo throws NullReferenceException.
        /// </summary>
        public static ForgeTypeId GetUnitTypeId(FormatOptions fo)
        {
            return fo.GetUnitTypeId();
        }

        public static ForgeTypeId GetSymbolTypeId(FormatOptions fo)
        {
            return fo.GetSymbolTypeId();
        }

        /// <summary>
        /// This funct gets the format options of the document for a
        /// particular spec. Spec can be length, area force etc.
        /// This is to get provide option to mechanical/Electrical analysis
        /// unit settings or structural/Architectural settings etc. which are not directly
        /// accessible from document unit settings.
        /// </summary>
        /// <paramname="units">Autodesk.Revit.DB.Unit object</paramname>
        /// <paramname="spec">Spec type e.g: SpecTypeId.Length which itself is a ForgeTypeId parameter</paramname>
        /// <returns>FormatOptions</returns>
        public static FormatOptions GetFormatOptions(Autodesk.Revit.DB.Units units, ForgeTypeId spec)
        {
            // A null units throws NullReferenceException. The spec can be checked first with
            // UnitHelpers.IsValidSpec.
            return units.GetFormatOptions(spec);
        }

        /// <summary>
        /// Remove unit symbol for certain surface(spec) unittype associations
        /// such as H:V ratio for slope value.
        /// Ideally the surface areic measurement or Integer measurements dont have an 
        /// associated symbol, but certain values such as Pitchslope spec do have one -*
        /// Same goes for 'Number'
        /// </summary>
        /// <param name="fops">FormatOptions object</param>
        public static void RemoveUnitSymbol(FormatOptions fops)
        {
            // Changes fops in place and returns nothing, so the caller keeps working with the same
            // object.
            fops.SetSymbolTypeId(new ForgeTypeId(string.Empty));//leave the symbol empty
        }
    }
}
