using System;
using Autodesk.Revit.DB.IFC;

namespace Welvidor.RevitAPI.IFC
{
    /// <summary>
    /// The IfcGuid class converts between GUIDs and the 22 character IFC
    /// GlobalId form (the GUID's 128 bits in base 64, most significant first).
    /// </summary>
    public static class IfcGuid
    {
        /// <summary>
        /// A character's position in this string is its value, 0 to 63. Encoding and decoding both
        /// depend on this exact order.
        /// </summary>
        private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";

        /// <summary>
        /// Returns the IFC GlobalId of an element, made from its IFC export id.
        /// </summary>
        /// <param name="element">Element</param>
        /// <returns>IFC GlobalId</returns>
        public static string IfcGUID(Autodesk.Revit.DB.Element element)
        {
            // Format "N" gives 32 hex digits with no hyphens.
            string hex = ExportUtils.GetExportId(element.Document, element.Id).ToString("N");
            var chars = new char[22];
            // the first byte gives 2 digits, then each 3 bytes give 4 digits
            for (int group = 0, pos = 0; group < 6; group++)
            {
                // The first byte (8 bits) needs 2 base-64 digits; each later 3 bytes (24 bits)
                // fill exactly 4 digits of 6 bits. That gives 2 + 5*6 = 32 hex digits and 2 + 5*4
                // = 22 characters.
                int hexLength = group == 0 ? 2 : 6, digits = group == 0 ? 2 : 4;
                ulong value = Convert.ToUInt64(hex.Substring(group == 0 ? 0 : 2 + 6 * (group - 1), hexLength), 16);
                // Digits are filled from the right, so the most significant digit ends up first.
                for (int i = digits - 1; i >= 0; i--, value /= 64)
                {
                    chars[pos + i] = Digits[(int)(value % 64)];
                }
                pos += digits;
            }

            return new string(chars);
        }

        /// <summary>
        /// Returns the GUID of an IFC GlobalId, or Guid.Empty if the string is
        /// not an IFC GlobalId.
        /// </summary>
        /// <param name="ifcGuid">IFC GlobalId</param>
        /// <returns>Guid</returns>
        public static Guid FromIfcGuid(string ifcGuid)
        {
            if (ifcGuid == null || ifcGuid.Length != 22)
            {
                return Guid.Empty;
            }

            string hex = string.Empty;
            for (int group = 0, pos = 0; group < 6; group++)
            {
                int digits = group == 0 ? 2 : 4;
                ulong value = 0;
                for (int i = 0; i < digits; i++)
                {
                    int digit = Digits.IndexOf(ifcGuid[pos + i]);
                    if (digit < 0)
                    {
                        return Guid.Empty;
                    }
                    value = value * 64 + (ulong)digit;
                }
                // Two digits can reach 4095, which prints as three hex characters; the string is
                // then 33 long and the result is Guid.Empty. Four digits top out at 0xFFFFFF,
                // which always fits in six.
                hex += value.ToString(group == 0 ? "x2" : "x6");
                pos += digits;
            }

            return hex.Length == 32 ? new Guid(hex) : Guid.Empty;
        }
    }
}
