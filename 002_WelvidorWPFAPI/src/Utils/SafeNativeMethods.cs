/*
 * Imports StrCmpLogicalW from shlwapi, which compares strings treating runs of digits as numbers,
 * so "file2" sorts before "file10".
 */
using System.Security;
using System.Runtime.InteropServices;

namespace Welvidor.WPFAPI.Utils
{
    [SuppressUnmanagedCodeSecurity]
    public static class SafeNativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
