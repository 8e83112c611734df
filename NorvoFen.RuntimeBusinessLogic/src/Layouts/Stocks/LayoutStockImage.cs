/*
 * Pairs an image file with its layout path "../assets/<relative>"; the relative part is computed
 * once at construction by LayoutStockImageHelper, and the debugger shows the full path.
 */
using System.Diagnostics;
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Stocks;

[DebuggerDisplay("{FilePath.FullName}")]
public class LayoutStockImage
{
    private readonly string _relative;

    public LayoutStockImage(FileInfo filePath)
    {
        _relative = LayoutStockImageHelper.MakeRelativeAssetFilePath(filePath);
        FilePath = filePath;
    }

    public FileInfo FilePath { get; }

    public string RelativeFilePath => $"{LayoutStockImageHelper.RelativeFilePrefix}{_relative}";

    public string FileName => FilePath.Name;
}
