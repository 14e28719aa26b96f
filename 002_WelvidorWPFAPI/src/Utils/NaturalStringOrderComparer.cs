/*
 * Compares strings in natural order through the Windows StrCmpLogicalW function, so "file2" sorts
 * before "file10".
 */
using System.Collections;
namespace Welvidor.WPFAPI.Utils;

public sealed class NaturalStringOrderComparer : IComparer<string>, IComparer
{
    public static int CompareNatural(string? a, string? b) => SafeNativeMethods.StrCmpLogicalW(a, b);
    public int Compare(string? a, string? b) => SafeNativeMethods.StrCmpLogicalW(a, b);
    public int Compare(object a, object b) => SafeNativeMethods.StrCmpLogicalW(a.ToString(), b.ToString());
}
