/*
 * Provides a path in the temp folder and deletes that file on Dispose or, failing that, in the
 * finalizer. The two-argument constructor writes the content right away. The other constructors
 * only compute a unique name from ticks and a GUID and create no file. Each constructor first
 * creates the temp folder if it is missing.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
using System;
using System.IO;
using System.Text;
using ZetaShortPaths;

public class ZetaTemporaryFileCreator : IDisposable
{
    private const bool _deleteOnExit = true;

    public ZetaTemporaryFileCreator(string fileName, string content)
    {
        this.FilePath = ZspPathHelper.Combine(getTempFolderPath(), fileName);

        ZspSimpleFileAccessProtector.Protect(() =>
        {
            using var fs = new FileStream(this.FilePath, FileMode.Create, FileAccess.Write, FileShare.Write);
            using var sw = new StreamWriter(fs, Encoding.UTF8);
            // WriteLine appends a line break after the content, and the file is written as UTF-8.
            sw.WriteLine(content);
        });
    }

    private static string getTempFolderPath()
    {
        var tempFolder = ZspPathHelper.GetTempDirectoryPath();

        if (!string.IsNullOrEmpty(tempFolder))
        {
            Directory.CreateDirectory(tempFolder);
        }

        return tempFolder;
    }

    public ZetaTemporaryFileCreator()
    {
        var tempFolder = getTempFolderPath();
        this.FilePath = ZspPathHelper.Combine(tempFolder, $"ZP-Temp-{DateTime.Now.Ticks}-{Guid.NewGuid()}" + ".tmp");
    }

    public ZetaTemporaryFileCreator(string ext)
    {
        var tempFolder = getTempFolderPath();
        // Dots are trimmed from the extension, so "txt" and ".txt" both give a ".txt" file.
        this.FilePath = ZspPathHelper.Combine(tempFolder, $"ZP-Temp-{DateTime.Now.Ticks}-{Guid.NewGuid():N}" + "." + ext.Trim('.'));
    }

    public string FilePath { get; }

    public void Dispose()
    {
        // Suppressing finalization first keeps the finalizer from deleting again after an explicit
        // Dispose.
        GC.SuppressFinalize(this);
        this.doDispose();
    }

    private void doDispose()
    {
        ZspSafeFileOperations.SafeDeleteFile(this.FilePath);
    }

    /// <summary>
    /// Still deletes the file when the object is collected without having been disposed.
    /// </summary>
    ~ZetaTemporaryFileCreator()
    {
        this.doDispose();
    }
}
}
