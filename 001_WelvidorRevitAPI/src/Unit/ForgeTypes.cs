using System;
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
    /// Provides methods to  for retrieving ForgeTypeId object from the typeid parameter
    /// </summary>
    public static class ForgeTypes
    {
        /// <summary>
        /// gets instance of ForgeTypeId for a given Typeid string
        /// </summary>
        /// <param name="typeId">TypeId string</param>
        /// <returns>ForgeTypeId</returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static ForgeTypeId Get(string typeId)
        {
            // Only null and empty strings are rejected. Any other text is wrapped as given, with
            // no check that it names a known spec or unit.
            if (string.IsNullOrEmpty(typeId))
            {
                throw new System.ArgumentException("typeId is null or invalid");
            }

            return new ForgeTypeId(typeId);
        }
    }
}
