/*
 * Orders XYZ points by X, then Y, then Z using exact double comparison with no tolerance, so
 * points differing by 1e-12 in X are distinct.
 */
using Autodesk.Revit.DB;
using System.Collections;
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Geometry
{
    // https://stackoverflow.com/questions/14194559/remove-duplicated-xyz-objects-from-list-in-revit-2012-with-c-sharp
    public sealed class XYZComparer : IComparer<XYZ>, IComparer {

        public int Compare(object a, object b)
        {
            // Both arguments are cast directly, so a non-XYZ object throws InvalidCastException.
            XYZ xa = (XYZ)a;
            XYZ xb = (XYZ)b;
            return Compare(xa, xb);
        }

        public int Compare(XYZ a, XYZ b)
        {
            int d = a.X.CompareTo(b.X);
            if (0 == d)
            {
                d = a.Y.CompareTo(b.Y);
                if (0 == d)
                {
                    d = a.Z.CompareTo(b.Z);
                }
            }
            return d;
        }
    }
}
