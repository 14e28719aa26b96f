using System;
using System.Text;

namespace Welvidor.RevitAPI.IFC
{
    /// <summary>
    /// IFC GUIDs: a GUID written in 22 characters of IFC's 64-character alphabet.
    /// </summary>
    public static class IfcGuid
    {
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>
        /// The GUID written by an IFC GUID, or <see cref="Guid.Empty" /> if the string is not one.
        /// </summary>
        /// <param name="ifcGuid">IFC GUID (22 characters).</param>
        /// <returns>GUID.</returns>
        public static Guid FromIfcGuid(string ifcGuid)
        {
            if (ifcGuid == null || ifcGuid.Length != 22 || Digits.IndexOf(ifcGuid[0]) > 3)
            {
                return Guid.Empty;
            }

            // 22 digits of 6 bits give the 128 bits of the GUID's written form, high to low
            ulong high = 0, low = 0;
            foreach (char c in ifcGuid)
            {
                int digit = Digits.IndexOf(c);
                if (digit < 0)
                {
                    return Guid.Empty;
                }
                high = (high << 6) | (low >> 58);
                low = (low << 6) | (uint)digit;
            }

            return new Guid(new StringBuilder().Append(high.ToString("x16")).Append(low.ToString("x16")).ToString());
        }
    }
}
