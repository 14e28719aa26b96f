/*
 * Orders objects by their Dimensions value, ascending through Normal or descending through
 * Inversed; each property access returns a fresh comparer.
 */
using System.Collections.Generic;

namespace Welvidor.RevitAPI.Common
{
    public class DimensionComparer : IComparer<IDimensional>
    {
        private readonly bool inversed;

        private DimensionComparer(bool inv = false)
        {
            this.inversed = inv;
        }

        public static DimensionComparer Normal
        {
            get
            {
                return new DimensionComparer(inv: false);
            }
        }

        public static DimensionComparer Inversed
        {
            get
            {
                return new DimensionComparer(inv: true);
            }
        }

        public int Compare(IDimensional x, IDimensional y)
        {
            // A null on either side makes the pair compare as equal (0) instead of throwing.
            if (x == null) return 0;
            if (y == null) return 0;
            // Inversed swaps the operands rather than negating the result.
            return this.inversed ? y.Dimensions.CompareTo(x.Dimensions) : x.Dimensions.CompareTo(y.Dimensions);
        }
    }
}
