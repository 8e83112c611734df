/*
 * Keeps downloaded non-TTF font files as plain files in a "WebFontsCache/OtherFonts" folder under
 * the downloaded dynamic code base folder. Each key goes through
 * DownloadedTtfFontsCache.PrepareKey before it becomes a file name, so reads and writes of the
 * same key hit the same file. GetFileFromCache can reject files by age, and PutFileToCache
 * refreshes the write time of unchanged files, which restarts that age.
 */
using System;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local
{
  internal sealed class DownloadedOtherFontsCache
  {
    private readonly IGlobalFolderEnvironment mGlobalFolderEnvironment;
    public DownloadedOtherFontsCache(IGlobalFolderEnvironment globalFolderEnvironment)
    {
      mGlobalFolderEnvironment = globalFolderEnvironment;
    }
    /// <summary>
    /// The path is rebuilt on every access, so it follows whatever folder storage the global
    /// environment holds at that moment.
    /// </summary>
    DirectoryInfo cacheFolder => mGlobalFolderEnvironment.FolderStorageManager.DownloadedDynamicCodeBaseFolderPath.CombineDirectory("WebFontsCache", "OtherFonts");

    public FileInfo GetFileFromCache(string key, int maxAgeHours = 0)
    {
      key = DownloadedTtfFontsCache.PrepareKey(key);
      var fc = this.cacheFolder.CombineFile(key);
      if (fc != null)
      {
        if (fc.Exists)
        {
          //
          // Support for maximum cache age in hours?!
          //
          if (maxAgeHours <= 0 || fc.LastWriteTime.AddHours(maxAgeHours) >= DateTime.Now)
            return fc;
        }
      }
      return null;
    }

    /// <summary>
    /// Rewrites when the file is missing, the value is null or the content differs; otherwise
    /// only the file timestamp is refreshed. Null is written as an empty file.
    /// </summary>
    public FileInfo PutFileToCache(string key, byte[] value)
    {
      key = DownloadedTtfFontsCache.PrepareKey(key);
      var fc = this.cacheFolder.CombineFile(key);
      if (fc != null)
      {
        // The short-circuit order matters here. A null value never reaches value.Length, and the
        // full file is read and compared byte by byte only when the lengths already match.
        if (!fc.Exists || null == value || fc.Length != value.Length ||
            !File.ReadAllBytes(fc.FullName).SequenceEqual(value))
        {
          LogAndTraceHelper.LogInfo("Caching font file: '" + fc.FullName + "'.");
          fc.Directory.CheckCreate();
          DownloadedFontsCacheWriteHelper.WriteAllBytes(fc, value ?? Array.Empty<byte>());
        }
        else
        {
          // Touching the timestamp keeps an unchanged file from expiring under GetFileFromCache's
          // maxAgeHours check.
          fc.LastWriteTime = DateTime.Now;
        }
      }
      return fc;
    }
  }
}
