/*
 * Adds up the byte lengths of all files in a folder and its subfolders by recursing through
 * DirSize, and stops with an exception when cancellation is requested. The two public overloads
 * and their two DirSize helpers work the same way and differ only in the cancellation type.
 */
using System.Linq;

namespace NorvoFen.RuntimeBase.Files;

using System.Threading;
using CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;

/// <summary>
/// Class <c>FolderSizeCalculator</c> calculates the size of a path.
/// </summary>
public static class FolderSizeCalculator
{
    /// <summary>
    ///  Size of complete folder in bytes
    /// </summary>
    public static long CalculateSizeOfFolder(string folderPath, Cancelable c)
    {
        // A null, empty or missing path gives 0 rather than an error.
        if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
        {
            DirectoryInfo directory = new DirectoryInfo(folderPath);

            return DirSize(directory, c);
        }
        return 0;
    }

    /// <summary>
    ///  Size of complete folder in bytes
    /// </summary>
    public static long CalculateSizeOfFolder(string folderPath, CancellationToken c)
    {
        if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
        {
            DirectoryInfo directory = new DirectoryInfo(folderPath);

            return DirSize(directory, c);
        }
        return 0;
    }

    private static long DirSize(DirectoryInfo d, Cancelable c)
    {
        // Cancellation is checked on entering each folder and on every 50th file (files 0, 50, 100
        // and so on); the CancellationToken version checks on every 10th file.
        c.CheckThrowCancel();

        long size = 0;

        int i = 0;

        foreach (FileInfo fi in d.SafeGetFiles())
        {
            if ((i % 50) == 0)
                c.CheckThrowCancel();

            size += fi.Length;
            ++i;
        }


        // The total of each subfolder is computed recursively and added onto the running sum of
        // this folder's own files.
        size = d.SafeGetDirectories().Aggregate(size,
            (current, di) => current + DirSize(di, c));

        return size;
    }


    private static long DirSize(DirectoryInfo d, CancellationToken c)
    {
        c.ThrowIfCancellationRequested();

        long size = 0;

        int i = 0;

        foreach (FileInfo fi in d.SafeGetFiles())
        {
            if ((i % 10) == 0)
                c.ThrowIfCancellationRequested();

            size += fi.Length;
            ++i;
        }


        size = d.SafeGetDirectories().Aggregate(size,
            (current, di) => current + DirSize(di, c));

        return size;
    }
}
