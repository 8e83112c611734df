/*
 * Maps between asset files on disk and the "../assets/" paths that layouts refer to.
 */
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Stocks;

public static class LayoutStockImageHelper
{
    public const string RelativeFilePrefix = "../assets/";

    public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
    {
        if (string.IsNullOrEmpty(relativeFilePath))
        {
            return null;
        }

        // Absolute paths yield just their file name, so any folder information is dropped.
        if (ZspPathHelper.IsAbsolutePath(relativeFilePath))
        {
            return ZspPathHelper.GetFileNameFromFilePath(relativeFilePath);
        }

        // Prefixed paths keep any subfolders after the prefix; other relative paths give null.
        return relativeFilePath.StartsWithNoCase(RelativeFilePrefix)
            ? relativeFilePath.Substring(RelativeFilePrefix.Length)
            : null;
    }

    internal static string MakeRelativeAssetFilePath(FileInfo filePath)
    {
        var fullname = filePath.FullName;
        const string assetsSegment = "\\assets\\";
        // Uses the first "\assets\" segment, so "C:\Site\assets\img\logo.png" gives
        // "img/logo.png"; without the segment only "logo.png" is kept.
        var assetsIndex = fullname.IndexOfNoCase(assetsSegment);
        return assetsIndex < 0
            ? filePath.Name
            : ZspPathHelper.ConvertBackSlashsToForwardSlashs(
                fullname[(assetsIndex + assetsSegment.Length)..]
                    .Trim('\\', '/'));
    }
}
