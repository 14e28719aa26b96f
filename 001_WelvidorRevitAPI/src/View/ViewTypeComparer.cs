using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Welvidor.RevitAPI.View
{
    public class ViewTypeComparer : IComparer<Autodesk.Revit.DB.View>
    {
        public ViewTypeComparer()
        { 
        }

        /// <summary>
        /// Sorting function for sorting views according to the ViewType enumeration.
        /// compares the enumeration values for two views.
        /// </summary>
        /// <param name="a">first view</param>
        /// <param name="b">second view</param>
        /// <returns>1: if first greater than second, -1:: if first less than second, 0: if equal</returns>
        public int Compare(Autodesk.Revit.DB.View a, Autodesk.Revit.DB.View b)
        {
            // The order follows ViewType's underlying enum values, not display names.
            if (a.ViewType < b.ViewType)
            {
                return -1;
            }

            if (a.ViewType > b.ViewType)
            {
                return 1;
            }

            // Same-type views compare equal; List.Sort is unstable, so their relative order is not
            // kept.
            return 0;
        }
    }
}
