/*
 * P/Invoke to shlwapi StrCmpLogicalW, which compares digit runs as numbers, so "a2" sorts before
 * "a10".
 */
using System.Runtime.InteropServices;
using System.Security;

namespace NorvoFen.RuntimeBase.Sys;

[SuppressUnmanagedCodeSecurity]
internal static class SafeNativeMethods
{
    [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
    public static extern int StrCmpLogicalW(string psz1, string psz2);
}
