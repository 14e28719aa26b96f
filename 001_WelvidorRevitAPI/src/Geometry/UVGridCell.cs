/*
 * Holds a signed, 1-based grid cell index in which zero is never a valid U or V, and gives it
 * value equality, hashing and an ordering. Cells compare first by U, then by V.
 */
using Autodesk.Revit.DB;
using System;

namespace Welvidor.RevitAPI.Geometry
{
    /// <summary>
    /// The container used by UVGrid class to reference the cells. Notaation for indexing u from 1 to infinity and v from 1 to infinity
    /// </summary>
    public struct UVGridCell : IEquatable<UVGridCell>, IComparable<UVGridCell>, IComparable
    {
        /// <summary>
        /// U
        /// </summary>
        private int u;

        /// <summary>
        /// V
        /// </summary>
        private int v;

        /// <summary>
        /// ctor
        /// </summary>
        public UVGridCell(int u, int v)
        {
            // Zero is rejected because index 1 is the first cell on the positive side and -1 the
            // first on the negative side.
            if (u == 0)
            {
                throw new ArgumentException("u must not be zero.");
            }

            if (v == 0)
            {
                throw new ArgumentException("v must not be zero.");
            }

            this.u = u;
            this.v = v;
        }

        public int U
        {
            get { return u; }
        }

        public int V
        {
            get { return v; }
        }

        public static bool operator ==(UVGridCell o1, UVGridCell o2) => o1.Equals(o2);
        public static bool operator !=(UVGridCell o1, UVGridCell o2) => !o1.Equals(o2);

        /// <summary>
        /// A default-constructed struct bypasses the constructor and has U and V of zero, which
        /// this check reports as invalid.
        /// </summary>
        public bool IsValid()
        {
            if (U == 0) { return false; }
            if (V == 0) { return false; }
            return true;
        }
        public bool Equals(UVGridCell o)
        {
            if (U != o.U)
            {
                return false;
            }

            if (V != o.V)
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object o)
        {
            if (o == null)
            {
                return false;
            }

            // Comparing runtime types makes a boxed value of another type return false instead of
            // failing the cast below.
            if (GetType() != o.GetType())
            {
                return false;
            }

            UVGridCell r = (UVGridCell)o;

            return Equals(r);
        }

        public override int GetHashCode()
        {
            // Equal cells always hash alike; swapped indices such as (1,2) and (2,1) also share
            // hash 3, and Equals tells them apart.
            return U.GetHashCode() ^ V.GetHashCode();
        }

        /// <summary>
        /// Lexicographic order: (1,5) sorts before (2,1) because U decides first, and V is
        /// consulted only when U values are equal.
        /// </summary>
        public int CompareTo(UVGridCell o)
        {
            if (U < o.U)
            {
                return -1;
            }

            if (U > o.U)
            {
                return 1;
            }

            if (V < o.V)
            {
                return -1;
            }

            if (V > o.V)
            {
                return 1;
            }

            return 0;
        }

        public int CompareTo(object o)
        {
            if (o == null)
            {
                // A null argument sorts before every cell, while an object of any other type
                // throws.
                return 1;
            }

            if (GetType() != o.GetType())
            {
                throw new ArgumentException("o is not the same type");
            }

            UVGridCell r = (UVGridCell)o;

            return CompareTo(r);
        }

        public override string ToString()
        {
            return string.Format("u: {0}, v: {1}", U, V);
        }
    }
}
