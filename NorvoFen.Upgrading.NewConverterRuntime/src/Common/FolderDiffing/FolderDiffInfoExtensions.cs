/*
 * Classifies a FolderDiffInfo pair. A null side means that file is missing, and two nulls count as
 * Same. When both files are present, each is read fully into memory and the two are compared byte
 * by byte.
 */
using System.Runtime.InteropServices;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.FolderDiffing
{
    internal enum DiffKind
    {
        LeftMissing,
        RightMissing,
        DifferentContent,
        Same
    }

    internal static class FolderDiffInfoExtensions
    {
        public static DiffKind GetDiffKind(this FolderDiffInfo info)
        {
            // Both sides null yields Same, so an empty pair is never reported as a difference.
            if (info.CurrentFileLeft == null && info.CurrentFileRight == null)
            {
                return DiffKind.Same;
            }

            if (info.CurrentFileLeft == null)
            {
                return DiffKind.LeftMissing;
            }

            if (info.CurrentFileRight == null)
            {
                return DiffKind.RightMissing;
            }

            var byteContentLeft = info.CurrentFileLeft.ReadAllBytes();
            var byteContentRight = info.CurrentFileRight.ReadAllBytes();

            if (!byteArrayCompare(byteContentLeft, byteContentRight))
            {
                return DiffKind.DifferentContent;
            }

            return DiffKind.Same;
        }

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int memcmp(byte[] b1, byte[] b2, long count);
        /// <summary>
        /// Lengths are compared first, so memcmp only runs on arrays of equal size, with that
        /// shared length as its count.
        /// </summary>
        private static bool byteArrayCompare(byte[] b1, byte[] b2)
        {
            return (b1.Length == b2.Length && memcmp(b1, b2, b1.Length) == 0);
        }
    }
}
