/*
 * Orders files by name, not path, using the Windows logical comparison, where digit runs compare
 * as numbers.
 */
using System.Collections.Generic;
using System.IO;

namespace NorvoFen.RuntimeBase.Sys
{
    public sealed class NaturalFileInfoNameComparer : IComparer<FileInfo>
    {
        public int Compare(FileInfo a, FileInfo b)
        {
            // A null file compares as an empty name.
            var pa = a?.Name ?? string.Empty;
            var pb = b?.Name ?? string.Empty;
            return SafeNativeMethods.StrCmpLogicalW(pa, pb);
        }
    }
}
