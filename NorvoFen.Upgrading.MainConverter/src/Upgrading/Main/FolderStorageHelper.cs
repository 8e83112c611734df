/*
 * Finds the packaging folders beside the running assembly. The exe folder is worked out again on
 * each access. The legacy packaging base is its "PackagingV12" subfolder and the new one is its
 * "PackagingV125" subfolder.
 */
using System.Reflection;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.Main {
  internal static class FolderStorageHelper {
    private static ZlpDirectoryInfo exeBaseFolderPath {
      get { return new ZlpDirectoryInfo(ZlpPathHelper.GetDirectoryPathNameFromFilePath(Assembly.GetExecutingAssembly().Location)); }
    }
    public static ZlpDirectoryInfo LegacyPackagingBaseFolderPath {
      get { return exeBaseFolderPath.CombineDirectory("PackagingV12"); }
    }
    public static ZlpDirectoryInfo NewPackagingBaseFolderPath {
      get { return exeBaseFolderPath.CombineDirectory("PackagingV125"); }
    }
  }
}
