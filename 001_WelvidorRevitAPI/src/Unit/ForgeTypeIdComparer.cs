using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using AR = Autodesk.Revit;
using AU = Autodesk.Revit.UI;
using ARDB = Autodesk.Revit.DB;
using ARDBE = Autodesk.Revit.DB.Electrical;
using ARDBS = Autodesk.Revit.DB.Structure;

namespace Welvidor.RevitAPI.Unit
{
    /// <summary>
    /// ForgeTypeId comparer for supporting sortorder for 
    /// copyparasamefamilydiffvalues compliant with physical properties.
    /// </summary>
    public class ForgeTypeIdComparer : IComparer,
    IComparer<Autodesk.Revit.DB.ForgeTypeId>
    {
        /// <summary>
        /// Comparer based on string comparison
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
            {
            // Arguments that are not ForgeTypeId become null through the as cast and so sort like
            // null values.
            Autodesk.Revit.DB.ForgeTypeId firstid = x as Autodesk.Revit.DB.ForgeTypeId;
            Autodesk.Revit.DB.ForgeTypeId secondid = y as Autodesk.Revit.DB.ForgeTypeId;

            return Compare(firstid, secondid);
            }

        /// <summary>
        /// Compare typeId strings
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(ForgeTypeId x, ForgeTypeId y)
            {
            // Nulls sort before every non-null id, and two nulls compare equal.
            if( x==null && y==null)
                {
                return 0;
                }

            if(x==null)
                {
                return -1;
                }

            if(y==null)
                {
                return 1;
                }

            if(ReferenceEquals(x, y))
                {
                return 0;
                }

            // Ordinal comparison is case-sensitive and culture-independent: "B" (code 66) sorts
            // before "a" (code 97).
            return string.CompareOrdinal( x.TypeId, y.TypeId );
            }
        }
}
