/*
 * Makes sure each font file referenced by a project's parsed web-font stylesheets ends up in the
 * downloaded-fonts cache. It runs the parse controller and walks groups, CSS items and files. Each
 * file not found in the cache within the age limit is queued as a background download on the
 * shared thread pool, and the fetched bytes are stored under the font URL. A per-instance URL set,
 * guarded by a lock, keeps the same URL from being queued twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

public sealed class WebFontsFinalFilesDownloadController
{
    private readonly IAdditionalClientSettingsEnvironment _environment;
    private readonly IGlobalFolderEnvironment _globalFolderEnvironment;
    private readonly WebProject _project;
    private readonly IBackendServerCaller _backendServerCaller;

    private bool? _cacheForDirectDownload;
    private int? _cacheForMaxAgeWebFontsFilesDays;
    /// <summary>
    /// Entries are never removed, so this instance never queues a URL again once it has been
    /// queued, whatever the download's outcome.
    /// </summary>
    private readonly HashSet<string> _queuedDownloads;
    private DownloadedOtherFontsCache? _downloadedOtherFontsCache;

    public WebFontsFinalFilesDownloadController(
        IAdditionalClientSettingsEnvironment additionalClientSettingsEnvironment,
        IGlobalFolderEnvironment globalFolderEnvironment,
        WebProject project,
        IBackendServerCaller backendServerCaller)
    {
        _environment = additionalClientSettingsEnvironment;
        _globalFolderEnvironment = globalFolderEnvironment;
        _project = project;
        _backendServerCaller = backendServerCaller;
        _queuedDownloads = new HashSet<string>();
    }

    /// <summary>
    /// Cancellation is checked only before each group. All files of a started group get queued, and
    /// already queued downloads keep running.
    /// </summary>
    public void CheckDownloadFonts(Cancelable cancelable)
    {
        var controller = new WebFontFinalFilesParseController(
            _environment,
            _globalFolderEnvironment,
            _project,
            _backendServerCaller);
        var models = controller.GetModels();
        foreach (var model in models)
        {
            cancelable.CheckThrowCancel();
            checkDownloadFontGroup(model);
        }
    }

    private void checkDownloadFontGroup(WebFontFinalGroupModel model)
    {
        if (model.CssItems != null)
        {
            foreach (var cssItem in model.CssItems)
            {
                checkDownloadFonts(cssItem);
            }
        }
    }

    private void checkDownloadFonts(WebFontFinalCssModel model)
    {
        if (model.Files != null)
        {
            foreach (var file in model.Files)
            {
                checkDownloadFont(file);
            }
        }
    }


    private void checkDownloadFont(WebFontFinalFileModel model)
    {
        // A null key is looked up as the empty string.
        var cacheKey = model.GetCacheKey() ?? string.Empty;

        // Online, 180 days become 4320 hours. Offline, 0 is passed as the age.
        var maxAgeHoures = _backendServerCaller.IsOnline ? maxAgeWebFontsFilesDays * 24 : 0;
        var fileFromCache = downloadedOtherFontsCache.GetFileFromCache(cacheKey, maxAgeHoures);
        if (fileFromCache != null)
        {
            return;
        }

        // HashSet.Add returns false for a URL already present, and files without a URL are
        // skipped. The lock keeps concurrent callers from queuing duplicates.
        lock (_queuedDownloads)
        {
            if (model.FontUrl == null || !_queuedDownloads.Add(model.FontUrl))
            {
                return;
            }
        }

        // Runs later on a pool thread and captures the file model; it does nothing once the pool
        // wants to shut down.
        void doTheDownload(ThreadQueueWorkItemCallbackParameters par)
        {
            var zta = ThreadPoolManager.Instance;
            if (zta.WantShutDown)
            {
                return;
            }

            var data = readFontOrFileFromServer(model.FontUrl!, model.FileType);
            // Null or zero-length data is not cached.
            if (data is not { Length: > 0 })
            {
                return;
            }

            // Native error 32 is the Windows sharing violation. When the cache file is held
            // elsewhere the write is silently dropped, while other errors propagate on the pool
            // thread.
            try
            {
                downloadedOtherFontsCache.PutFileToCache(model.FontUrl!, data);
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == 32)
            {
            }
        }

        ThreadPoolManager.Instance.QueueWorkItem(
            $"Getting raw {model.FileType} web font.",
            doTheDownload);
    }

    private DownloadedOtherFontsCache downloadedOtherFontsCache => _downloadedOtherFontsCache ??=
        new DownloadedOtherFontsCache(_globalFolderEnvironment);

    /// <summary>
    /// A client setting takes precedence. Otherwise the persisted value is used, defaulting to 180
    /// days.
    /// </summary>
    private int maxAgeWebFontsFilesDays
    {
        get
        {
            if (_cacheForMaxAgeWebFontsFilesDays == null)
            {
                string value;
                _cacheForMaxAgeWebFontsFilesDays =
                    new AdditionalClientSettingsController(_environment).GetValue(
                        "maxAgeWebFontsFilesDays", out value)
                        ? value.ToInt32()
                        : PersistanceHelper
                            .RestoreValue("maxAgeWebFontsFilesDays")
                            .ToInt32(180); // 180 = 6 month!
            }

            return _cacheForMaxAgeWebFontsFilesDays.Value;
        }
    }


    /// <summary>
    /// A client setting takes precedence. Otherwise the persisted value is used, defaulting to
    /// true.
    /// </summary>
    private bool directDownload
    {
        get
        {
            if (_cacheForDirectDownload == null)
            {
                string value;
                _cacheForDirectDownload =
                    new AdditionalClientSettingsController(_environment).GetValue(
                        "webFontsDirectDownload", out value)
                        ? value.ToBoolean()
                        : PersistanceHelper
                            .RestoreValue("webFontsDirectDownload")
                            .ToBoolean(true);
            }

            return _cacheForDirectDownload.Value;
        }
    }

    /// <summary>
    /// Same fetch path as in the parse controller. The url must not be null here, which holds
    /// because callers pass only a FontUrl already checked for null.
    /// </summary>
    private byte[]? readFontOrFileFromServer(string url, FontFileType? fileType)
    {
        if (url.StartsWith("//"))
        {
            url = "https:" + url;
        }

        if (_backendServerCaller.IsOnline)
        {
            if (directDownload)
            {
                return _backendServerCaller.DirectDownloadData(url,
                    WebFontsUserAgentController.GetUserAgentForFontFileType(fileType));
            }

            var parameters = new[]
            {
                new Tuple<string, object>("cmd", "downloadFile"),
                new Tuple<string, object>("url", url)
            }.ToList();

            if (fileType != null)
            {
                // BACKWARD: Old version 2017-03-28
                parameters.Add(new Tuple<string, object>("userAgent",
                    WebFontsUserAgentController.GetUserAgentForFontFileType(fileType)));
            }

            var output = _backendServerCaller.CallServer(parameters);
            return output?.ToList().GetValue("content") as byte[];
        }

        LogAndTraceHelper.LogWarn("TTF-Fonts können nicht vom Server „" + url +
                                  "“ downgeloadet werden, weil der Computer zurzeit nicht mit dem Internet verbunden ist.");
        return null;
    }
}
