/*
 * Describes one stock asset file for layouts. The path relative to the assets folder is computed
 * once in the constructor, and RelativeFilePath prefixes it with "../assets/". The size is read
 * from disk on first access and cached. The change date and printable size check whether the file
 * exists on every call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Stocks;

public sealed class LayoutStockFile
{
    private const string RelativeFilePrefix = "../assets/";
    private readonly string _relative;
    private int _fileSize;

    public LayoutStockFile(FileInfo filePath)
    {
        _relative = LayoutStockImageHelper.MakeRelativeAssetFilePath(filePath);
        FilePath = filePath;
        _fileSize = -1;
    }

    public FileInfo FilePath { get; }

    public string RelativeFilePath => RelativeFilePrefix + _relative;

    public string? FileName => FilePath?.Name;

    public int FileSize
    {
        get
        {
            // -1 marks "not yet read". A missing file is cached as 0, so a file created later
            // still reports 0 from this instance.
            if (_fileSize == -1)
            {
                if (FilePath != null && FilePath.Exists)
                {
                    _fileSize = (int)FilePath.Length;
                }
                else
                {
                    _fileSize = 0;
                }
            }

            return _fileSize;
        }
    }

    public DateTime FileChangeDate
    {
        get
        {
            if (FilePath == null || !FilePath.Exists)
            {
                return DateTime.MinValue;
            }

            return FilePath.LastWriteTime;
        }
    }

    public string PrintableFileSize
    {
        get
        {
            if (FilePath == null || !FilePath.Exists)
            {
                return string.Empty;
            }

            return StringHelper.FormatFileSize(FileSize);
        }
    }

    public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
    {
        // Checks the prefix with StartsWithNoCase; "../assets/img/a.png" gives "img/a.png", and
        // anything without the prefix gives null.
        return !string.IsNullOrEmpty(relativeFilePath) && relativeFilePath.StartsWithNoCase(RelativeFilePrefix)
            ? relativeFilePath.Substring(RelativeFilePrefix.Length)
            : null;
    }
}
