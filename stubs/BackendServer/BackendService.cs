// Stand-in for the vendor's backend REST API (JSON over HTTP on 127.0.0.1) that 008's managers call:
// it answers from a content folder (layouts, widgets, templates, fonts, modules, ... as files) and
// refuses every licence activation and deactivation.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

using LoopbackHttp;

namespace BackendServer
{
    public sealed class BackendService : LoopbackHttpService
    {
        private const string ApiPrefix = "/api/v1.0/";

        private readonly ContentStore _store;
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, long> _aiTokenBalances = new Dictionary<string, long>();
        private readonly Dictionary<string, long> _aiTokensConsumed = new Dictionary<string, long>();
        private readonly object _sync = new object();

        /// <summary>
        /// Serves the content folder on 127.0.0.1 at the given port, or at a free one when it is 0.
        /// </summary>
        public BackendService(string contentFolderPath, int port)
            : base(port)
        {

            BaseUrl = "http://127.0.0.1:" + Port;
            _store = new ContentStore(contentFolderPath, BaseUrl + "/downloads/");
            Start(BaseUrl + "/");
        }

        /// <summary>
        /// The value of the app setting alternativeBackendBaseUrl.
        /// </summary>
        public string BaseUrl { get; }

        /// <summary>
        /// The value of the app setting alternativeBackendBaseUrlForApiCalls.
        /// </summary>
        public string ApiBaseUrl => BaseUrl + "/api";

        /// <summary>
        /// The AI tokens that a licence key holds; none until the caller of the service sets them.
        /// </summary>
        public void SetAiTokenBalance(string licenseKey, long tokens)
        {
            lock (_sync)
            {
                _aiTokenBalances[licenseKey ?? string.Empty] = tokens;
            }
        }

        protected override void Handle(HttpListenerContext context)
        {
            int status = 200;
            byte[] body;
            string contentType = "application/json; charset=utf-8";
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }

                var path = context.Request.Url.AbsolutePath;
                if (path.StartsWith("/downloads/", StringComparison.Ordinal))
                {
                    body = File.ReadAllBytes(_store.GetDownloadFilePath(Uri.UnescapeDataString(path.Substring("/downloads/".Length))));
                    contentType = "application/octet-stream";
                }
                else if (!path.StartsWith(ApiPrefix, StringComparison.Ordinal))
                {
                    throw new RefusedException(404, "No such route: " + path);
                }
                else
                {
                    var request = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                    body = Encoding.UTF8.GetBytes(route(path.Substring(ApiPrefix.Length), request, context.Request.Headers["Authorization"]).ToString());
                }
            }
            catch (RefusedException x)
            {
                status = x.StatusCode;
                body = Encoding.UTF8.GetBytes(x.Message);
                contentType = "text/plain; charset=utf-8";
            }
            catch (Exception x) when (x is FileNotFoundException || x is DirectoryNotFoundException)
            {
                status = 404;
                body = Encoding.UTF8.GetBytes(x.Message);
                contentType = "text/plain; charset=utf-8";
            }
            catch (Exception x)
            {
                status = 500;
                body = Encoding.UTF8.GetBytes(x.Message);
                contentType = "text/plain; charset=utf-8";
            }

            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
            }
        }

        private JToken route(string route, JObject request, string authorization)
        {
            if (route == "user/authenticate")
            {
                return authenticate(request);
            }

            lock (_sync)
            {
                if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.Ordinal) || !_tokens.Contains(authorization.Substring(7)))
                {
                    throw new RefusedException(401, "Not signed in.");
                }
            }

            switch (route)
            {
                case "licensing/activate":
                case "licensing/deactivate":
                    throw new RefusedException(403, "Refused: this backend activates and deactivates no licence.");

                case "layouts/download":
                    return new JObject { ["LayoutResults"] = _store.CheckDownload("layouts", "Layout", value(request, "LayoutInfos"), !flag(request, "DownloadOnlyRequestedLayouts"), false) };
                case "widgets/download":
                    return new JObject { ["WidgetResults"] = _store.CheckDownload("widgets", "Widget", value(request, "WidgetInfos"), false, false) };
                case "project-templates/download":
                    return new JObject { ["ProjectTemplateResults"] = _store.CheckDownload("project-templates", "ProjectTemplate", value(request, "ProjectTemplateInfos"), !flag(request, "DontAddNewElements"), flag(request, "OnlyCheckForExistNoDownload")) };
                case "article-groups/download":
                    return new JObject { ["ArticleGroupResults"] = _store.CheckDownload("article-groups", "ArticleGroup", value(request, "ArticleGroupInfos"), !flag(request, "DoNotAddOthers"), false) };
                case "cumulated-components/check-download-updates":
                    return checkCumulated(request);
                case "dynamic-modules/download":
                    return _store.CheckDownloadModule(str(request, "ModuleName"), str(request, "HaveVersionNumber"));

                case "web-fonts/json":
                    return new JObject { ["Content"] = File.ReadAllText(_store.GetFilePath("fonts", "fonts.json")) };
                case "web-fonts/download":
                    return new JObject { ["Content"] = File.ReadAllBytes(_store.GetFilePath("fonts", Path.GetFileName(new Uri(str(request, "Url")).AbsolutePath))) };

                case "program-updates/check":
                    return _store.CheckProgramUpdate(str(request, "CurrentVersionStringToCheckAgainst"), (int?)value(request, "ProtocolVersion") ?? 0);
                case "program-updates/download":
                    return _store.GetProgramUpdateDownload(str(request, "SelectedReleaseId"), str(request, "CurrentVersionStringToCheckAgainst"));

                case "stock-images/ping":
                    // Downloads need a licence, which this stand-in can't verify.
                    return new JObject { ["AllowMultiSelect"] = true, ["MinimumCharactersForSearch"] = 3, ["CanDownloadImages"] = false, ["CanDownloadUnsplashImages"] = false };
                case "stock-images/categories":
                    return new JObject { ["Categories"] = _store.GetStockImageCategories() };
                case "stock-images/photos":
                    return _store.GetStockImages(p => p.CategoryId == ((int?)value(request, "CategoryId") ?? 0), request, false);
                case "stock-images/search":
                    return _store.GetStockImages(p => p.Name.IndexOf(str(request, "Query") ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0, request, false);
                case "unsplash/photos":
                    return _store.GetStockImages(p => true, request, true);
                case "unsplash/search":
                    return _store.GetStockImages(p => p.Name.IndexOf(str(request, "Query") ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0, request, true);

                case "ai/token-status":
                    return aiTokenStatus(str(request, "LicenseKey"), 0);
                case "ai/image-alt-text":
                    return generateImageAltText(request);

                case "taskbar-buddy/call-function":
                    // The call's name/value pairs come back as the server received them.
                    return new JObject { ["Data"] = request.GetValue("Data", StringComparison.OrdinalIgnoreCase) ?? new JArray() };

                case "misc/ping":
                    return new JObject { ["Pong"] = str(request, "Ping") };
                case "misc/log":
                    lock (_sync)
                    {
                        File.AppendAllText(_store.GetFilePath("misc", "log.txt"), str(request, "Level") + ": " + str(request, "Text") + Environment.NewLine);
                    }
                    return new JObject();
                case "misc/report-import":
                    return new JObject { ["UiNotificationResult"] = new JObject { ["AdditionalInfos"] = infos("ReportFileName", _store.StoreImportReport(request)) } };
                case "misc/ui-notification":
                    return new JObject { ["AdditionalInfos"] = _store.GetKeyValues("misc", "ui-notification.json") };
                case "misc/freeware-version-notify":
                    return _store.GetJsonFile("misc", "freeware-version-notify.json");
                case "misc/additional-client-settings":
                    return _store.GetAdditionalClientSettings();

                default:
                    throw new RefusedException(404, "No such route: " + route);
            }
        }

        /// <summary>
        /// Any e-mail address with a key signs in; the empty body of a probe is a bad request.
        /// </summary>
        private JToken authenticate(JObject request)
        {
            if (string.IsNullOrEmpty(str(request, "UserName")) || string.IsNullOrEmpty(str(request, "Password")))
            {
                throw new RefusedException(400, "UserName and Password are required.");
            }

            var token = Guid.NewGuid().ToString("N");
            lock (_sync)
            {
                _tokens.Add(token);
            }

            return new JObject { ["Token"] = token, ["Expiration"] = DateTime.UtcNow.AddHours(1) };
        }

        private JToken checkCumulated(JObject request)
        {
            JArray part(string name, string folder, string kind)
            {
                var check = request.GetValue(name, StringComparison.OrdinalIgnoreCase) as JObject;
                if (check == null || flag(check, "Ignore"))
                {
                    return new JArray();
                }

                var onlyCheck = flag(request, "OnlyCheckForExistNoDownload") || flag(check, "OnlyCheckForExistNoDownload");
                var addOthers = !(flag(request, "DontAddNewElements") || flag(check, "DontAddNewElements"));
                return _store.CheckDownload(folder, kind, check.GetValue(kind + "Infos", StringComparison.OrdinalIgnoreCase), addOthers, onlyCheck);
            }

            return new JObject
            {
                ["OnlyCheckForExistNoDownload"] = flag(request, "OnlyCheckForExistNoDownload"),
                ["LayoutResults"] = part("LayoutInfo", "layouts", "Layout"),
                ["WidgetResults"] = part("WidgetInfo", "widgets", "Widget"),
                ["ProjectTemplateResults"] = part("ProjectTemplateInfo", "project-templates", "ProjectTemplate"),
                ["ArticleGroupResults"] = part("ArticleGroupInfo", "article-groups", "ArticleGroup"),
                ["PackagingGenericFolderResults"] = part("PackagingGenericFolderInfo", "generic-folders", "PackagingGenericFolder")
            };
        }

        private JObject aiTokenStatus(string licenseKey, long used)
        {
            lock (_sync)
            {
                _aiTokenBalances.TryGetValue(licenseKey ?? string.Empty, out var balance);
                _aiTokensConsumed.TryGetValue(licenseKey ?? string.Empty, out var consumed);
                return new JObject
                {
                    ["Succeeded"] = true,
                    ["BalanceTokens"] = balance,
                    ["ConsumedTokens"] = consumed,
                    ["CanStartRequest"] = balance > 0,
                    ["CanPurchaseTokens"] = true,
                    ["UsedTokens"] = used
                };
            }
        }

        /// <summary>
        /// No language model here: the alt text names the image's format and size, read from the
        /// image itself, and costs one token per started thousand pixels.
        /// </summary>
        private JToken generateImageAltText(JObject request)
        {
            var licenseKey = str(request, "LicenseKey") ?? string.Empty;
            var bytes = Convert.FromBase64String(str(request, "ImageBytes") ?? string.Empty);
            string text;
            long cost;
            using (var image = Image.FromStream(new MemoryStream(bytes)))
            {
                var format = new ImageFormatConverter().ConvertToString(image.RawFormat);
                text = $"{format} image, {image.Width} × {image.Height} pixels";
                cost = (image.Width * (long)image.Height + 999) / 1000;
            }

            lock (_sync)
            {
                _aiTokenBalances.TryGetValue(licenseKey, out var balance);
                if (balance < cost)
                {
                    var refused = aiTokenStatus(licenseKey, 0);
                    refused["Succeeded"] = false;
                    refused["Message"] = $"Not enough tokens: {cost} needed, {balance} left.";
                    return refused;
                }

                _aiTokenBalances[licenseKey] = balance - cost;
                _aiTokensConsumed.TryGetValue(licenseKey, out var consumed);
                _aiTokensConsumed[licenseKey] = consumed + cost;
            }

            var result = aiTokenStatus(licenseKey, cost);
            result["ResultText"] = text;
            result["Language"] = str(request, "Language");
            result["ProviderName"] = "BackendServer";
            return result;
        }

        private static JArray infos(string key, string value) => new JArray { new JObject { ["Key"] = key, ["Value"] = value } };

        private static JToken value(JObject o, string name) => o.GetValue(name, StringComparison.OrdinalIgnoreCase);

        internal static string str(JObject o, string name)
        {
            var token = value(o, name);
            return token == null || token.Type == JTokenType.Null ? null : (string)token;
        }

        internal static bool flag(JObject o, string name) => (bool?)value(o, name) ?? false;
    }
}
