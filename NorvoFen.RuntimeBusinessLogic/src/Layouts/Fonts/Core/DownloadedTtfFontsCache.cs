/*
 * Keeps downloaded web-font data as files in a cache folder and remembers recently used ones in an
 * in-memory dictionary. PrepareKey turns a URL or name into a file name. GetFileFromCache looks in
 * memory first and then on disk, with an optional age limit, while PutFileToCache writes or
 * touches the file and records it in memory. Both call checkEmptyInMemoryCache, which drops the
 * whole dictionary once the remembered files exceed a configured size. Disk writes go through
 * DownloadedFontsCacheWriteHelper, which lets only one writer at a time touch each path in this
 * process and retries on sharing violations caused by other processes.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using ZetaShortPaths;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
    internal sealed class DownloadedTtfFontsCache
    {
        #region fields

        private IAdditionalClientSettingsEnvironment _additionalClientSettingsEnvironment;
        private IGlobalFolderEnvironment _globalFolderEnvironment;
        /// <summary>
        /// Filled on first read by maxCacheSizeMB, so the settings are looked up at most once per
        /// cache instance.
        /// </summary>
        private int? _cacheForMaxCacheSizeMB;
        /// <summary>
        /// Maps prepared keys to cached files; checkEmptyInMemoryCache only ever drops the entries
        /// all at once.
        /// </summary>
        private readonly Dictionary<string, FileInfo> _inMemoryCache;

        /// <summary>
        /// PrepareKey replaces keys longer than this many characters with their SHA-256 hash.
        /// </summary>
        private const int MaxKeyLength = 100;

        #endregion

        #region methods

        public DownloadedTtfFontsCache(
            IAdditionalClientSettingsEnvironment additionalClientSettingsEnvironment,
            IGlobalFolderEnvironment globalFolderEnvironment)
        {
            _additionalClientSettingsEnvironment = additionalClientSettingsEnvironment;
            _globalFolderEnvironment = globalFolderEnvironment;

            _inMemoryCache = new Dictionary<string, FileInfo>();
        }

        #endregion

        #region properties

        private int maxCacheSizeMB
        {
            get
            {
                // Client settings take priority over the application config; when neither has a
                // value the limit is 2 MB.
                if (_cacheForMaxCacheSizeMB is null)
                {
                    if (new AdditionalClientSettingsController(_additionalClientSettingsEnvironment)
                        .GetValue("webFontsInMemoryMaxCacheSizeMB", out var rawValue))
                    {
                        _cacheForMaxCacheSizeMB = rawValue.ToInt32();
                    }
                    else
                    {
                        _cacheForMaxCacheSizeMB = ConfigurationManager.AppSettings["webFontsInMemoryMaxCacheSizeMB"].ToInt32(2);
                    }
                }

                return _cacheForMaxCacheSizeMB ?? default;
            }
        }

        /// <summary>
        /// Null when no folder environment was supplied; otherwise it is resolved under the
        /// downloaded code base folder on every read.
        /// </summary>
        private DirectoryInfo cacheFolder
        {
            get
            {
                if (_globalFolderEnvironment is null)
                {
                    return null;
                }

                return _globalFolderEnvironment
                    .FolderStorageManager
                    .DownloadedDynamicCodeBaseFolderPath
                    .CombineDirectory(
                        "WebFontsCache",
                        "TtfFonts")
                    .CheckCreate();
            }
        }

        #endregion

        #region Api

        /// <summary>
        /// A maxAgeHours of zero or less accepts a file on disk of any age.
        /// </summary>
        public FileInfo GetFileFromCache(string key, int maxAgeHours = 0)
        {
            key = PrepareKey(key);

            // Entries found in memory are returned without the age check, so maxAgeHours only
            // applies to files not yet remembered.
            if (_inMemoryCache.TryGetValue(key, out var file))
            {
                return file;
            }

            var fileInfo = this.cacheFolder.CombineFile(key);
            // A file last written 100 hours ago passes with maxAgeHours 168 but is ignored with
            // 72, and then null is returned just as for a missing file.
            if (fileInfo.Exists)
            {
                // Only use the file if it is not older than maxAgeHours.
                if (maxAgeHours <= 0 ||
                    fileInfo.LastWriteTime.AddHours(maxAgeHours) >= DateTime.Now)
                {
                    // The size check runs before the new entry is added, so the dictionary can
                    // exceed the limit until the next check.
                    checkEmptyInMemoryCache();

                    file = fileInfo;
                    _inMemoryCache[key] = file;

                    return file;
                }
            }

            return null;
        }

        /// <summary>
        /// Rewrites the file when it is missing or its content differs; otherwise only its timestamp
        /// is refreshed. A null value is written as an empty file.
        /// </summary>
        public FileInfo PutFileToCache(string key, byte[] value)
        {
            // Same pre-insert size check as in GetFileFromCache.
            checkEmptyInMemoryCache();

            key = PrepareKey(key);
            var file = this.cacheFolder.CombineFile(key);
            // Length is compared before the bytes, so the file is only read when the sizes match.
            // A null value makes the length test true and goes straight to the rewrite.
            if (!file.Exists || file.Length != value?.Length ||
                !File.ReadAllBytes(file.FullName).SequenceEqual(value))
            {
                LogAndTraceHelper.LogInfo("Caching font file: '" + file.FullName + "'.");

                file.Directory.CheckCreate();

                // Helps protect against concurrent cache writers hitting a
                // sharing lock on the exact same web-font file.
                DownloadedFontsCacheWriteHelper.WriteAllBytes(file, value ?? Array.Empty<byte>());
            }
            else
            {
                // Touching the write time restarts the maxAgeHours window that GetFileFromCache
                // checks.
                file.LastWriteTime = DateTime.Now;
            }

            _inMemoryCache[key] = file;

            return file;
        }

        /// <summary>
        /// Sums the lengths of all remembered files. With the default 2 MB limit, more than
        /// 2,097,152 bytes clears every entry, and later lookups fill it again from disk.
        /// </summary>
        private void checkEmptyInMemoryCache()
        {
            // Just a quick and dirty cache clean.
            var length = _inMemoryCache.Sum(pair => safeGetLength(pair.Value));
            if (length > maxCacheSizeMB * 1024 * 1024)
            {
                _inMemoryCache.Clear();
            }
        }

        /// <summary>
        /// FileInfo caches its state, so this reports the existence and size seen when each object
        /// was first queried or refreshed; a missing file counts as zero.
        /// </summary>
        private static long safeGetLength(FileInfo file)
        {
            if (!file.Exists)
            {
                return 0;
            }

            return file.Length;
        }

        /// <summary>
        /// For example, "A/B/Font.TTF" becomes "font.ttf". Only the last path segment survives, so
        /// keys that differ just in case or in leading directories share one cache file. Null or
        /// empty keys return an empty string without logging.
        /// </summary>
        public static string PrepareKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            key = key.ToLowerInvariant();
            var originalKey = key;
            key = key.Trim('/');
            var index = key.LastIndexOfNoCase("/");
            if (index >= 0)
            {
                key = key.Substring(index + 1);
            }

            // If the key is empty (e.g., URL consists only of slashes), hash the original string instead.
            var keyRepl = false;
            // For example, "///" trims to nothing, so the whole lowercased input is hashed
            // instead.
            if (string.IsNullOrEmpty(key))
            {
                keyRepl = true;
                key = originalKey;
            }

            // Hashed keys are 64 hex characters followed by the extension of the full lowercased
            // input. A 150-character key ending in ".ttf" becomes 64 hex digits plus ".ttf", while
            // "///" gets no extension.
            if (keyRepl || key.Length > MaxKeyLength)
            {
                key = computeSha256Hash(key);
                if (string.IsNullOrEmpty(key))
                {
                    throw new InvalidOperationException("Key is empty.");
                }

                var extension = Path.GetExtension(originalKey);
                key = key + extension;
            }

            // In case that some uncommon characters are passed in over the key, do this second check.
            var filenameTmp = key.MakeValidFileName();

            LogAndTraceHelper.LogInfo($"[Font] PrepareKey: '{originalKey}' -> '{filenameTmp}'.");

            return filenameTmp;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and writes each of the 32 hash bytes as two lowercase hex digits,
        /// giving 64 characters; empty input yields an empty string.
        /// </summary>
        private static string computeSha256Hash(string rawData)
        {
            if (string.IsNullOrEmpty(rawData))
            {
                return string.Empty;
            }

            var hashValue = SHA256.HashData(Encoding.UTF8.GetBytes(rawData));
            var stringBuilder = new StringBuilder();
            foreach (var t in hashValue)
            {
                stringBuilder.Append(t.ToString("x2"));
            }

            return stringBuilder.ToString();
        }

        #endregion
    }

    /// <summary>
    /// Guards the cache's disk writes against races between threads of this process and sharing
    /// violations from other processes.
    /// </summary>
    internal static class DownloadedFontsCacheWriteHelper
    {
        #region consts

        /// <summary>
        /// Holds one lock object per full path, compared case-insensitively; entries are added but
        /// not removed here.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> FileLocks
            = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Waits between write attempts: three delays allow up to four attempts and 850 ms of
        /// waiting in total.
        /// </summary>
        private static readonly TimeSpan[] RetryDelays =
        {
            TimeSpan.FromMilliseconds(100),
            TimeSpan.FromMilliseconds(250),
            TimeSpan.FromMilliseconds(500),
        };

        #endregion

        #region methods

        /// <summary>
        /// Sharing and lock violations do not escape: after the last retry it gives up with a
        /// warning. Other IO exceptions reach the caller.
        /// </summary>
        public static void WriteAllBytes(FileInfo file, byte[] value)
        {
            // Keep each destination file single-writer inside this process.
            lock (FileLocks.GetOrAdd(file.FullName, _ => new object()))
            {
                file.Refresh();
                // An existing file of the same length counts as already written, so the content is
                // not compared here even when the caller found it different.
                if (file.Exists && file.Length == value.Length)
                {
                    return;
                }

                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        file.WriteAllBytes(value);
                        return;
                    }
                    catch (IOException exception) when (IsSharingViolation(exception))
                    {
                        // Cross-process collisions can still happen here, so first re-check whether
                        // some other process/thread already materialized the same file.
                        file.Refresh();
                        if (file.Exists && file.Length == value.Length)
                        {
                            LogAndTraceHelper.LogInfo(
                                exception,
                                "Ignoring web-font cache write collision because the target file already exists with the expected length: '" +
                                file.FullName +
                                "'.");
                            return;
                        }

                        // Attempt 0 fails and sleeps 100 ms, attempt 1 sleeps 250 ms and attempt 2
                        // sleeps 500 ms; a failure on attempt 3 reaches this branch.
                        if (attempt >= RetryDelays.Length)
                        {
                            LogAndTraceHelper.LogWarn(
                                exception,
                                "Ignoring web-font cache write collision after retries: '" +
                                file.FullName +
                                "'.");
                            return;
                        }

                        Thread.Sleep(RetryDelays[attempt]);
                    }
                }
            }
        }

        public static bool IsSharingViolation(IOException exception)
        {
            // The low 16 bits of an HRESULT hold the Win32 error code, so 0x80070020 masks to
            // 0x20, which is 32.
            var errorCode = exception.HResult & 0xFFFF;

            // ERROR_SHARING_VIOLATION / ERROR_LOCK_VIOLATION.
            return errorCode is 32 or 33;
        }

        #endregion
    }
}
