/*
 * Orders strings with the Windows logical comparison, so "file2" sorts before "file10".
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Sys
{
    public sealed class NaturalStringComparer : IComparer<string>
    {
        public int Compare(string a, string b)
        {
            return SafeNativeMethods.StrCmpLogicalW(a, b);
        }
    }
}
