/*
 * Supplies the web-font catalogue and raw TTF files, backed by the backend server caller and a
 * disk cache shared by all instances. AllFonts loads the catalogue through ensureFontInfos. It
 * prefers a cached JSON copy within the configured age; otherwise it fetches the JSON from the
 * server, stores it, and parses its "items" array into GoogleFontModel objects. GetRawTtfFontFile
 * answers only from the cache: on a miss it queues a background download and returns null, so
 * callers see the file on a later call. The server-caller members are forwarded to the wrapped
 * caller.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;
using Newtonsoft.Json.Linq;
using NorvoFen.CommonInterfaces;
using ZetaShortPaths;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
    public sealed class WebFontsBusinessController : IWebFontsProvider
    {
        #region fields

        private IAdditionalClientSettingsEnvironment _additionalClientSettingsEnvironment;
        private IGlobalFolderEnvironment _globalFolderEnvironment;
        private IBackendServerCaller _backendServerCaller;
        private IList<GoogleFontModel> _fonts;
        /// <summary>
        /// Static, so the first controller to read downloadedTtfFontsCache fixes the environments
        /// used by all later instances.
        /// </summary>
        private static DownloadedTtfFontsCache _downloadedTtfFontsCache;
        /// <summary>
        /// Holds the URLs this instance has already queued, guarded by locking on the set itself.
        /// Entries are not removed, so each URL is queued at most once per instance.
        /// </summary>
        private readonly HashSet<string> _queuedDownloads;
        /// <summary>
        /// These nullable fields keep setting values after their first read, so a settings change
        /// needs a new controller.
        /// </summary>
        private bool? _cacheForDirectDownload;
        private int? _cacheForMaxAgeWebFontsTtfDays;
        private int? _cacheForMaxAgeWebFontsJsonDays;

        #endregion

        #region methods

        public WebFontsBusinessController(
            IAdditionalClientSettingsEnvironment additionalClientSettingsEnvironment,
            IGlobalFolderEnvironment globalFolderEnvironment,
            IBackendServerCaller backendServerCaller)
        {
            _additionalClientSettingsEnvironment = additionalClientSettingsEnvironment;
            _globalFolderEnvironment = globalFolderEnvironment;
            _backendServerCaller = backendServerCaller;
            _queuedDownloads = new HashSet<string>();
        }

        #endregion

        #region properties

        /// <summary>
        /// Reads the client setting first, then the application config with a default of 7 days.
        /// ensureFontInfos multiplies this by 24, so by default JSON up to 168 hours old is used.
        /// </summary>
        private int maxAgeWebFontsJsonDays
        {
            get
            {
                if (_cacheForMaxAgeWebFontsJsonDays is null)
                {
                    if (new AdditionalClientSettingsController(_additionalClientSettingsEnvironment)
                        .GetValue("maxAgeWebFontsJsonDays", out var rawValue))
                    {
                        _cacheForMaxAgeWebFontsJsonDays = rawValue.ToInt32();
                    }
                    else
                    {
                        _cacheForMaxAgeWebFontsJsonDays = ConfigurationManager.AppSettings["maxAgeWebFontsJsonDays"].ToInt32(7);
                    }
                }

                return _cacheForMaxAgeWebFontsJsonDays ?? default;
            }
        }

        /// <summary>
        /// Same lookup with a default of 180 days, which is 4,320 hours for cached TTF files.
        /// </summary>
        private int maxAgeWebFontsTtfDays
        {
            get
            {
                if (_cacheForMaxAgeWebFontsTtfDays is null)
                {
                    if (new AdditionalClientSettingsController(_additionalClientSettingsEnvironment)
                        .GetValue("maxAgeWebFontsTtfDays", out var rawValue))
                    {
                        _cacheForMaxAgeWebFontsTtfDays = rawValue.ToInt32();
                    }
                    else
                    {
                        _cacheForMaxAgeWebFontsTtfDays = ConfigurationManager.AppSettings["maxAgeWebFontsTtfDays"].ToInt32(180);
                    }
                }

                return _cacheForMaxAgeWebFontsTtfDays ?? default;
            }
        }

        /// <summary>
        /// Whether web font files are downloaded directly instead of through the backend server.
        /// Defaults to true.
        /// </summary>
        private bool directDownload
        {
            get
            {
                // Client setting first, then the application config.
                if (_cacheForDirectDownload is null)
                {
                    if (new AdditionalClientSettingsController(_additionalClientSettingsEnvironment)
                        .GetValue("webFontsTtfDirectDownload", out var rawValue))
                    {
                        _cacheForDirectDownload = rawValue.ToBoolean();
                    }
                    else
                    {
                        _cacheForDirectDownload = ConfigurationManager.AppSettings["webFontsTtfDirectDownload"].ToBoolean(true);
                    }
                }

                return _cacheForDirectDownload ?? default;
            }
        }
        /// <summary>
        /// Created on first use with this instance's environments and then reused through the
        /// static field.
        /// </summary>
        private DownloadedTtfFontsCache downloadedTtfFontsCache => _downloadedTtfFontsCache
                                                                   ?? (_downloadedTtfFontsCache =
                                                                       new DownloadedTtfFontsCache(
                                                                           _additionalClientSettingsEnvironment,
                                                                           _globalFolderEnvironment));
        public IEnumerable<GoogleFontModel> AllFonts
        {
            get
            {
                // && binds tighter than ||, so the catalogue reloads when it was never loaded, or
                // when it is empty and the server is online. An empty list is kept while offline.
                if (
                    _fonts is null
                    || !_fonts.Any()
                    && _backendServerCaller.IsOnline)
                {
                    _fonts = ensureFontInfos();
                }

                return _fonts;
            }
        }

        #endregion

        #region Api

        private IList<GoogleFontModel> ensureFontInfos()
        {
            // Offline the age becomes zero, which GetFileFromCache treats as no limit, so cached
            // JSON of any age is used.
            var maxHoursKeepJsonServerResult
                = _backendServerCaller.IsOnline
                    ? (this.maxAgeWebFontsJsonDays * 24)
                    : 0;

            var file = this.downloadedTtfFontsCache?.GetFileFromCache("google-webfonts-definitions.json", maxHoursKeepJsonServerResult);
            if (file is null)
            {
                // On a miss the server result is cached even if empty; an empty file then leads to
                // the single retry below.
                var jsonData = this.readJsonFromServer();
                var data = Encoding.UTF8.GetBytes(jsonData);
                file = this.downloadedTtfFontsCache?.PutFileToCache("google-webfonts-definitions.json", data);
            }

            var jsonStr = file.ReadAllText(Encoding.UTF8);
            // The retry's result is parsed directly and also cached. If it is still empty,
            // parseJsonFromServer returns an empty list and AllFonts tries again on its next read
            // while online.
            if (
                string.IsNullOrWhiteSpace(jsonStr)
                && _backendServerCaller.IsOnline)
            {
                // Try to load it again once, if null was returned AND the
                // backend server is really online.
                jsonStr = this.readJsonFromServer();
                var data = Encoding.UTF8.GetBytes(jsonStr);
                this.downloadedTtfFontsCache?.PutFileToCache("google-webfonts-definitions.json", data);
            }

            var fonts = parseJsonFromServer(jsonStr);

            return fonts;
        }

        public FileInfo GetRawTtfFontFile(string url)
        {
            // Same rule as for the JSON: while offline, cached TTF files of any age are used.
            var maxHoursKeepTtfServerResult
                = _backendServerCaller.IsOnline
                    ? (this.maxAgeWebFontsTtfDays * 24)
                    : 0;

            var file = this.downloadedTtfFontsCache?.GetFileFromCache(url, maxHoursKeepTtfServerResult);
            if (file is not null)
            {
                // It has already been downloaded.
                return file;
            }

            // The lock makes the check and the add one step, so concurrent callers asking for the
            // same URL queue a single work item.
            lock (_queuedDownloads)
            {
                if (_queuedDownloads.Add(url))
                {
                    ThreadPoolManager.Instance.QueueWorkItem(
                        "Getting raw TTF web font.",
                        _ =>
                        {
                            // Skips the download when the thread pool is shutting down.
                            if (ThreadPoolManager.Instance.WantShutDown)
                            {
                                // Shutdown signal.
                                return;
                            }

                            var ttfData = this.readTtfFontFromServer(url);
                            // Null or empty results are not cached, so later calls miss again;
                            // because the URL stays in _queuedDownloads, this instance does not
                            // queue it again.
                            if (ttfData is null ||
                                ttfData.Length <= 0)
                            {
                                return;
                            }

                            try
                            {
                                this.downloadedTtfFontsCache?.PutFileToCache(
                                    url,
                                    ttfData);
                            }
                            catch (Win32Exception exception)
                                when (exception.NativeErrorCode == 32)
                            {
                                // The file might have already been downloaded by another process.
                            }
                        });
                }
            }

            // Null here means the file is not available yet, not that it does not exist.
            return null;
        }

        /// <summary>
        /// Asks the server for the catalogue with offline calls allowed; a missing response or
        /// non-string content yields an empty string.
        /// </summary>
        private string readJsonFromServer()
        {
            var result = this._backendServerCaller
                .CallServer(
                    [
                        new Tuple<string, object>("cmd", "getWebFontsJson")
                    ],
                    true)
                ?.ToList()
                .GetValue("content");

            return result as string ?? string.Empty;
        }

        private byte[] readTtfFontFromServer(string url)
        {
            // URLs starting with "//" get an "https:" prefix before downloading.
            if (url.StartsWith("//"))
            {
                url = "https:" + url;
            }

            if (_backendServerCaller.IsOnline)
            {
                // Direct mode downloads the file with WebFontsUserAgentController's default user
                // agent; otherwise the server fetches it and returns it as byte content.
                if (this.directDownload)
                {
                    return _backendServerCaller.DirectDownloadData(
                        url,
                        WebFontsUserAgentController.DefaultUserAgent);
                }

                var result = this._backendServerCaller
                    .CallServer(
                        [
                            new Tuple<string, object>("cmd", "downloadFile"),
                            new Tuple<string, object>("url", url)
                        ],
                        false)
                    ?.ToList()
                    .GetValue("content");

                return result as byte[];
            }

            // Offline it logs a warning and returns null, so nothing is cached.
            LogAndTraceHelper.LogWarn("TTF-Fonts können nicht vom Server „" + url
                                      + "“ downgeloadet werden, weil der Computer zurzeit nicht mit dem Internet verbunden ist.");

            return null;
        }

        /// <summary>
        /// Expects a JSON object with an "items" array. Each item's "files" object becomes one
        /// GoogleFontFileModel per property, with the property name as the variant and its value as
        /// the file. Absent "variants", "subsets" or "files" leave those lists null.
        /// </summary>
        private static IList<GoogleFontModel> parseJsonFromServer(string rawJson)
        {
            if (string.IsNullOrEmpty(rawJson))
            {
                return Array.Empty<GoogleFontModel>();
            }

            var items = (JArray)JObject.Parse(rawJson)["items"];

            var fonts = items.Cast<JObject>()
                .Select(
                    font => new GoogleFontModel
                    {
                        Kind = font["kind"].ValueLazy<string>(),
                        Family = font["family"].ValueLazy<string>(),
                        Category = font["category"].ValueLazy<string>(),
                        Variants = font["variants"]?.Select(t => t.ValueLazy<string>()).ToList(),
                        Subsets = font["subsets"]?.Select(t => t.ValueLazy<string>()).ToList(),
                        Version = font["version"].ValueLazy<string>(),
                        LastModified = font["lastModified"].ValueLazy<DateTime>(),
                        TtfFiles = font["files"]?.Select(
                            t => new GoogleFontFileModel
                            {
                                Variant = ((JProperty)t).Name,
                                File = ((JProperty)t).Value.ValueLazy<string>()
                            }).ToList()
                    })
                .ToList();

            return fonts;
        }

        #endregion

        #region IBackendServerCaller (the render jobs download font files through the provider)

        /// <summary>
        /// Forwarded unchanged, so render jobs can use this provider as their server caller.
        /// </summary>
        public IEnumerable<Tuple<string, object>> CallServer(IEnumerable<Tuple<string, object>> information, bool allowOffline = false)
            => _backendServerCaller.CallServer(information, allowOffline);

        public bool IsOnline => _backendServerCaller.IsOnline;

        public byte[] DirectDownloadData(string url, string userAgent) => _backendServerCaller.DirectDownloadData(url, userAgent);

        #endregion
    }
}
