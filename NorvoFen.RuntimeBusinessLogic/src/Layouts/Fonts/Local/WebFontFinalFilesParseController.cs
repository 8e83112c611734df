/*
 * Collects the @font-face entries behind each web-font stylesheet URL of a project. For every URL
 * information item, the stylesheet is fetched once per font file type with a type-specific user
 * agent. Each fetched stylesheet is parsed for rules whose source holds a url(...). The resulting
 * group is stored as indented JSON in the downloaded-fonts cache, keyed by the URL information
 * plus "modern" or "all". Later calls reuse that JSON until it is older than the configured age.
 * The settings for age, direct download and the modern-only default are each read once per
 * instance and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AngleSharp.Css.Dom;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.HtmlImporter.ClientLibrary.Pc.Documents.Css.AngleSharp;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssGradient.Parsing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using CssParserWrapper = NorvoFen.HtmlImporter.ClientLibrary.Pc.Documents.Css.AngleSharp.CssParserWrapper;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

public sealed class WebFontFinalFilesParseController
{
    private readonly IAdditionalClientSettingsEnvironment _environment;
    private readonly IGlobalFolderEnvironment _globalFolderEnvironment;
    private readonly WebProject _project;
    private readonly IBackendServerCaller _backendServerCaller;

    /// <summary>
    /// Null until first use; after that each holds its setting for the lifetime of this instance.
    /// </summary>
    private bool? _cacheForDirectDownload;
    private bool? _cacheForDefaultOnlyModernBrowsers;
    private int? _cacheForMaxAgeWebFontsParseInfoDays;
    private DownloadedOtherFontsCache? _downloadedOtherFontsCache;

    public WebFontFinalFilesParseController(
        IAdditionalClientSettingsEnvironment additionalClientSettingsEnvironment,
        IGlobalFolderEnvironment globalFolderEnvironment,
        WebProject project,
        IBackendServerCaller backendServerCaller)
    {
        _environment = additionalClientSettingsEnvironment;
        _globalFolderEnvironment = globalFolderEnvironment;
        _project = project;
        _backendServerCaller = backendServerCaller;
    }

    /// <summary>
    /// Groups without CSS items are dropped, so the result may be an empty array. A null argument
    /// falls back to the persisted modern-only default.
    /// </summary>
    public WebFontFinalGroupModel[] GetModels(bool? onlyModernBrowsers = null)
    {
        var list = new List<WebFontFinalGroupModel>();
        var webFontsUrlController = new WebFontsRenderUrlController(_project);
        var tupel = webFontsUrlController.CreateWebFontsUrlList();
        foreach (var info in tupel)
        {
            var model = doParse(info, onlyModernBrowsers ?? DefaultOnlyModernBrowsers);
            if (model.CssItems != null && model.CssItems.Any())
            {
                //Only add if we found important fonts!
                list.Add(model);
            }
        }

        return list.ToArray();
    }

    private WebFontFinalGroupModel doParse(WebFontUrlInformation info, bool onlyModernBrowsers)
    {
        // Modern and all-browser results get separate entries; a URL key "k" with modern browsers
        // becomes "k-modern".
        var cacheKey = $"{info.GetCacheKey()}-{(onlyModernBrowsers ? "modern" : "all")}";

        // Online, days become hours, so the default of 7 days gives 168. Offline, 0 is passed as
        // the age instead.
        var maxAgeHoures = _backendServerCaller.IsOnline ? maxAgeWebFontsParseInfoDays * 24 : 0;
        var file = downloadedOtherFontsCache.GetFileFromCache(cacheKey, maxAgeHoures);
        var model = tryReadFromCache(file);

        // A cache miss, a locked file and unreadable JSON all lead here. The fresh result is
        // written back even when its CssItems array is empty.
        if (model == null)
        {
            model = coreDoParse(info, onlyModernBrowsers);
            var jsonModel = JsonConvert.SerializeObject(model, Formatting.Indented);
            var bytes = Encoding.UTF8.GetBytes(jsonModel);
            downloadedOtherFontsCache.PutFileToCache(cacheKey, bytes);
        }

        return model;
    }

    /// <summary>
    /// Tries to parse a JSON parse-result JSON-file from the cache.<br/>
    /// Returns <c>null</c> on:<br/>
    /// - null or not existing <see cref="System.IO.FileInfo"/>;<br/>
    /// - locked file on disk;<br/>
    /// - invalid file in hand!<br/>
    /// Handle <c>null</c> for <paramref name="file"/> like a cache-miss!
    /// </summary>
    private static WebFontFinalGroupModel? tryReadFromCache(System.IO.FileInfo? file)
    {
        if (file == null)
        {
            return null;
        }

        // Only sharing violations and JSON errors are turned into a miss; other I/O errors
        // propagate to the caller.
        try
        {
            return JsonConvert.DeserializeObject<WebFontFinalGroupModel>(file.ReadAllText());
        }
        catch (System.IO.IOException ex) when (DownloadedFontsCacheWriteHelper.IsSharingViolation(ex))
        {
            LogAndTraceHelper.LogWarn(ex,
                $"Ignoring locked web-font parse cache file and refreshing it instead: '{file.FullName}'.");
            return null;
        }
        catch (JsonException ex)
        {
            LogAndTraceHelper.LogWarn(ex,
                $"Ignoring invalid web-font parse cache file and refreshing it instead: '{file.FullName}'.");
            return null;
        }
    }

    /// <summary>
    /// Fetches and parses the stylesheet once per font file type. Types whose download is null or
    /// whose text is blank are skipped, so CssItems may end up empty.
    /// </summary>
    private WebFontFinalGroupModel coreDoParse(WebFontUrlInformation info, bool onlyModernBrowsers)
    {
        var model = new WebFontFinalGroupModel();

        var cssItems = new List<WebFontFinalCssModel>();
        var fontFileTypes = WebFontsUserAgentController.GetAllFontFileTypes(onlyModernBrowsers);
        foreach (var type in fontFileTypes)
        {
            var cssData = readFontOrFileFromServer(info.FullCssUrl, type);
            if (cssData == null)
            {
                continue;
            }

            var css = Encoding.UTF8.GetString(cssData);
            if (string.IsNullOrWhiteSpace(css))
            {
                continue;
            }

            var cssModel = processOneCss(css, type, info);
            if (cssModel is { OriginalCss: not null } && cssModel.OriginalCss.Any())
            {
                // Only add if we found important fonts!
                cssItems.Add(cssModel);
            }
        }

        model.CssItems = cssItems.ToArray();

        return model;
    }

    private WebFontFinalCssModel processOneCss(string css, FontFileType fontFileType,
        WebFontUrlInformation info)
    {
        var cssModel = new WebFontFinalCssModel
        {
            FileType = fontFileType, OriginalCss = css, OriginalCssUrl = info.FullCssUrl
        };

        var filesList = new List<WebFontFinalFileModel>();

        var result = CssParserWrapper.ParseText(css);
        var rules = result.Rules.OfType<ICssFontFaceRule>();
        foreach (var rule in rules)
        {
            var fontUrl = extractFontUrl(rule.Source);
            if (fontUrl != null)
            {
                filesList.Add(new WebFontFinalFileModel
                {
                    FileType = fontFileType,
                    FontUrl = fontUrl,
                    Source = rule.Source,
                    Family = rule.Family,
                    Style = rule.Style,
                    Weight = rule.Weight,
                    UnicodeRange = rule.Range,
                    Stretch = rule.Stretch,
                    Variant = rule.Variant,
                    Features = rule.Features
                });
            }
        }

        cssModel.Files = filesList.ToArray();

        return cssModel;
    }

    /// <summary>
    /// Returns the first url(...) target with optional quotes stripped. For example, "url(
    /// 'a.woff2' ) format('woff2')" yields "a.woff2", and a source without url gives null.
    /// </summary>
    private static string? extractFontUrl(string raw)
    {
        var match =
            Regex.Match(raw, @"url\s*\(\s*['""]{0,1}(.*?)['""]{0,1}\s*\)", RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            return null;
        }

        var fileRaw = match.Groups[1].Value;
        return fileRaw;
    }

    /// <summary>
    /// Created on first use and shared by every later cache read and write of this instance.
    /// </summary>
    private DownloadedOtherFontsCache downloadedOtherFontsCache => _downloadedOtherFontsCache ??=
        new DownloadedOtherFontsCache(_globalFolderEnvironment);

    /// <summary>
    /// A client setting takes precedence. Otherwise the persisted value is used, defaulting to 7
    /// days when absent or not a number.
    /// </summary>
    private int maxAgeWebFontsParseInfoDays
    {
        get
        {
            if (_cacheForMaxAgeWebFontsParseInfoDays == null)
            {
                string value;
                _cacheForMaxAgeWebFontsParseInfoDays =
                    new AdditionalClientSettingsController(_environment).GetValue(
                        "maxAgeWebFontsParseInfoDays", out value)
                        ? value.ToInt32()
                        : PersistanceHelper
                            .RestoreValue("maxAgeWebFontsParseInfoDays")
                            .ToInt32(7);
            }

            return _cacheForMaxAgeWebFontsParseInfoDays.Value;
        }
    }

    /// <summary>
    /// IE9 und ältere benutzen noch die alte WOFF-Version. Die von WOFF2 ist komplett andersartig und
    /// kann von älteren Browsern gar nicht eingelesen werden. Deshalb sollten diese Schriften besser nicht
    /// eingebunden werden, wenn man alte Standards verwenden will!
    /// </summary>
    private bool DefaultOnlyModernBrowsers =>
        _cacheForDefaultOnlyModernBrowsers ??=
            PersistanceHelper
                .RestoreValue("webFontsOnlyModernBrowsers")
                .ToBoolean(true);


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


    private byte[]? readFontOrFileFromServer(string url, FontFileType? fileType)
    {
        url ??= string.Empty;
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

            // The userAgent parameter is sent only when a file type is given, so a null type asks
            // the server without one.
            if (fileType != null)
            {
                // BACKWARD: Old version 2017-03-28
                parameters.Add(new Tuple<string, object>("userAgent",
                    WebFontsUserAgentController.GetUserAgentForFontFileType(fileType)));
            }

            var output = _backendServerCaller.CallServer(parameters);
            // Only a byte array stored under "content" counts; a missing output or any other value
            // type gives null.
            return output?.ToList().GetValue("content") as byte[];
        }

        LogAndTraceHelper.LogWarn($"{fileType}-Fonts können nicht vom Server „{url}“ downgeloadet werden, weil der Computer zurzeit nicht mit dem Internet verbunden ist.");
        return null;
    }
}
