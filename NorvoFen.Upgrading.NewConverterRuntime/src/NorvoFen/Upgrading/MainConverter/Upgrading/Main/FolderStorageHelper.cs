/*
 * Resolves the folder holding the executing assembly and returns its PackagingV12 and
 * PackagingV125 subfolders as directory objects.
 */
using System.Net.Configuration;
using System.Reflection;
using ZetaLongPaths;
using ZetaLongPaths.Native;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Main
{
    internal static class FolderStorageHelper
    {
        private static ZlpDirectoryInfo exeBaseFolderPath
        {
            get
            {
                // Each access rebuilds the path from the running assembly's location, so nothing
                // is cached between calls.
                var currentDllLocation = Assembly.GetExecutingAssembly().Location;
                return new ZlpDirectoryInfo(ZlpPathHelper.GetDirectoryPathNameFromFilePath(currentDllLocation));
            }
        }

        public static ZlpDirectoryInfo LegacyPackagingBaseFolderPath
        {
            get { return exeBaseFolderPath.CombineDirectory("PackagingV12"); }
        }

        public static ZlpDirectoryInfo NewPackagingBaseFolderPath
        {
            get { return exeBaseFolderPath.CombineDirectory("PackagingV125"); }
        }
    }
}
