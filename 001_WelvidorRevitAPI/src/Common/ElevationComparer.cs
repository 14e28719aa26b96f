/*
 * Orders Level objects by ascending Elevation, for sorting calls that take an IComparer<Level>.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Common
{
    /// <summary>
    /// Compares levels by elevation
    /// </summary>
	public class ElevationComparer : IComparer<Level>
    {
        public ElevationComparer()
        {
        }

        public int Compare(Level o1, Level o2)
        {
            // A null on either side counts as equal to anything, so nulls get no fixed position in
            // a sort.
            if (o1 == null)
                return 0;
            if (o2 == null)
                return 0;

            var d = o1.Elevation - o2.Elevation;
            if (d < 0)
                return -1;
            else if (d > 0)
                return 1;
            return 0;
        }
    }
}
