/*
 * Caches downloaded TTF font files on disk under the dynamic code base folder in
 * WebFontsCache\Ttf, and keeps their file infos in an in-memory dictionary keyed by a normalised
 * name. GetFromCache checks memory first, then disk with an optional age limit, and adds disk hits
 * to memory. PutToCache writes bytes to disk when needed and adds the file to memory. Before
 * either adds an entry, the summed file lengths are compared with a size limit, and the whole
 * dictionary is dropped when it is exceeded.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
  internal sealed class TtfCache
  {
    private readonly IAdditionalClientSettingsEnvironment _additionalClientSettingsEnvironment;
    private readonly IGlobalFolderEnvironment _globalFolderEnvironment;

    /// <summary>
    /// Memoised size limit, filled on the first read of maxCacheSizeMB and not re-read afterwards.
    /// </summary>
    private int? _cacheForMaxCacheSizeMB;

    private readonly Dictionary<string, ZlpFileInfo> _inMemoryCache = new Dictionary<string, ZlpFileInfo>();

    public TtfCache(IAdditionalClientSettingsEnvironment additionalClientSettingsEnvironment, IGlobalFolderEnvironment globalFolderEnvironment)
    {
      _additionalClientSettingsEnvironment = additionalClientSettingsEnvironment;
      _globalFolderEnvironment = globalFolderEnvironment;
    }


    private int maxCacheSizeMB
    {
      get
      {
        {
          // Prefers the additional client setting under the key shown; when it is absent, falls
          // back to the webFontsInMemoryMaxCacheSizeMB app setting, which defaults to 2.
          int i = _cacheForMaxCacheSizeMB ?? (int)(_cacheForMaxCacheSizeMB =
                  new AdditionalClientSettingsController(_additionalClientSettingsEnvironment)
                    .GetValue("maxAgeWebFontsJsonDays", out var sts) ? sts.ToInt32() :
                  ConfigurationManager.AppSettings["webFontsInMemoryMaxCacheSizeMB"].ToInt32(2));
          return i;
        }
      }
    }


    private ZlpDirectoryInfo cacheFolder
    {
      get => _globalFolderEnvironment.FolderStorageManager.DownloadedDynamicCodeBaseFolderPath.CombineDirectory("WebFontsCache", "Ttf");
    }


    public ZlpFileInfo GetFromCache(string key, int maxAgeHours = 0)
    {
      key = prepareKey(key);

      ZlpFileInfo fileInfo;
      // A memory hit is returned without re-checking its age or whether it still exists on disk.
      if (_inMemoryCache.TryGetValue(key, out fileInfo)) return fileInfo;

      var fileOnDisk = cacheFolder.CombineFile(key);
      // A maxAgeHours of zero or less turns the age test off; with 24, a file written yesterday at
      // 10:00 counts as fresh until 10:00 today.
      var result = fileOnDisk.Exists && (maxAgeHours <= 0 || fileOnDisk.LastWriteTime.AddHours(maxAgeHours) >= DateTime.Now);
      if (!result)
        return null;



      checkEmptyInMemoryCache();

      fileInfo = fileOnDisk;
      _inMemoryCache[key] = fileInfo;
      return fileInfo;
    }

    public ZlpFileInfo PutToCache(string key, byte[] value)
    {
      checkEmptyInMemoryCache();

      key = prepareKey(key);
      var tempFileInfo = cacheFolder.CombineFile(key);

      // An existing file of the same length is kept as is and not rewritten.
      if (!tempFileInfo.Exists || !(tempFileInfo.Length == value.Length))
      {
        tempFileInfo.Directory.CheckCreate();
        tempFileInfo.WriteAllBytes(value);
      }


      _inMemoryCache[key] = tempFileInfo;
      return tempFileInfo;
    }

    private void checkEmptyInMemoryCache()
    {
      long totalsize = _inMemoryCache.Sum(pair => pair.Value.Length);
      // The check runs before a new entry is added, so the total can exceed the limit by one file;
      // with the default of 2 the threshold is 2,097,152 bytes.
      if (totalsize > maxCacheSizeMB * 1024 * 1024) _inMemoryCache.Clear();
    }

    private static string prepareKey(string key)
    {
      // Lowercasing makes keys that differ only in case share one entry and one file.
      key = key.ToLowerInvariant();

      string fullKey = key;

      var index = ZetaShortPaths.ZspExtensions.LastIndexOfNoCase(key, "/");
      // Keeps the part from the last slash on, with the slash included.
      if (index >= 0) key = key.Substring(index);

      if (string.IsNullOrEmpty(key)) key = Math.Abs(fullKey.GetHashCode()).ToString();

      return ZetaShortPaths.ZspExtensions.MakeValidFileName(key);
    }
  }
}
