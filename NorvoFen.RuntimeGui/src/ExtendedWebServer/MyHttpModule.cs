/*
 * Routes each request passed to this module by the start of its URL path, looking up keyed HTML
 * texts, keyed local files and plain URL mappings on the owning WebServer. Returning true means
 * the request was answered here, and returning false leaves it to the other modules. A path that
 * matches no prefix and has no mapping to an existing file is logged and passed to
 * WebServer.Send404UrlNotResolvable, so it still counts as handled.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebServer
{
    #region Using Directives

    using System;
    using HttpServer;
    using HttpServer.HttpModules;
    using HttpServer.Sessions;
    using Ralvenor.VoyagerLibrary.Logging;
    using ZetaLongPaths;

    #endregion

    public class MyHttpModule : HttpModule
    {
        private readonly WebServer _owner;

        public MyHttpModule(WebServer owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The checks run in a fixed order: /texts, /localfiles, /favicon.ico, then the URL map.
        /// The first matching prefix decides, so '/localfiles/a.png' without a keyed entry returns
        /// false and never reaches the URL map.
        /// </summary>
        public override bool Process(IHttpRequest request, IHttpResponse response, IHttpSession session)
        {
            // Only the absolute path is used, so a query string has no effect on any lookup.
            string trimmedUrlText = request.Uri.AbsolutePath;

            if (trimmedUrlText.StartsWith("/texts"))
            {
                // The key is the path after WebServer.RemoveUriStart and CleanUriEnd have been
                // applied to it.
                TextInfo textInfo = _owner.GetTextInfoByKey(WebServer.CleanUriEnd(WebServer.RemoveUriStart(new[] { "/texts/" }, trimmedUrlText)));
                if (textInfo == null)
                {
                    // let other Dorvifen HttpModules handle this
                    return false;
                }

                WebServer.checkSendText(_owner.InstanceName, request, response, textInfo.Html, null);
                return true;
            }

            if (trimmedUrlText.StartsWith("/localfiles"))
            {
                LocalFileInfo localFileInfo = _owner.GetLocalFileInfoByKey(WebServer.CleanUriEnd(WebServer.RemoveUriStart(new[] { "/localfiles/" }, trimmedUrlText)));
                if (localFileInfo == null)
                {
                    // let other Dorvifen HttpModules handle this
                    return false;
                }

                _owner.CheckSendFilePath(_owner.InstanceName, request, response, localFileInfo.LocalFilePath, null);
                return true;
            }

            if (trimmedUrlText.StartsWith("/favicon.ico"))
            {
                // let other Dorvifen HttpModules handle this
                return false;
            }

            // =============== serve simple mapped urls ==================
            UrlMapInfo urlMapInfo = _owner.GetUrlMapInfoByAbsoluteUrl(WebServer.CleanUriEnd(trimmedUrlText));
            // A mapping whose file no longer exists on disk is treated like a missing mapping.
            if (urlMapInfo != null && ZlpIOHelper.FileExists(urlMapInfo.LocalFilePath))
            {
                _owner.CheckSendFilePath(_owner.InstanceName, request, response, urlMapInfo.LocalFilePath, null);
                return true;
            }
            else
            {
                LogCentral.Current.LogError($"[Webserver {_owner?.InstanceName}] Unerwarteter Pfad '{trimmedUrlText}'");
                WebServer.Send404UrlNotResolvable(_owner?.InstanceName, response, trimmedUrlText, null);
                return true;
            }
        }
    }
}
