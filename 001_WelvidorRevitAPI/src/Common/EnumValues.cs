/*
 * Caches the defined values of TEnum in a hash set once per type, so Contains can test whether a
 * value is a named member; a non-enum TEnum throws on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welvidor.RevitAPI.Common
{
    public static class EnumValues<TEnum>
    {
        private static HashSet<TEnum> enumValues;

        static EnumValues()
        {
            if (!typeof(TEnum).IsEnum) throw new ArgumentException("TEnum must be an enum");
            enumValues = new HashSet<TEnum>((TEnum[])Enum.GetValues(typeof(TEnum)));
        }

        public static bool Contains(TEnum value)
        {
            return enumValues.Contains(value);
        }
    }
}
