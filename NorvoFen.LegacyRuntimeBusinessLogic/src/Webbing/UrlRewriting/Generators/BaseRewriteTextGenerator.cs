/*
 * Builds the redirect list that the server-specific rewrite generators turn into file text.
 * GetFullRewriteText is a template method: it reads every stored page rewrite of the project
 * through PageRewriteDBManager, keeps rows that have both an old and a new URL, wraps each one as
 * a 301 RawRewriteInfo and hands the array to the subclass's DoGetFullRewriteText. Subclasses also
 * get URL helpers: Get404Url finds the error page URL, and MakeFullUrl or MakeFullUrlWithoutServer
 * turn project-relative URLs into absolute or host-less ones.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.DB;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Generators
{
    internal abstract class BaseRewriteTextGenerator
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;
        private readonly WebPage _scopePage;
        private readonly TemplateProject _templateProject;

        public abstract string StartMagic { get; }

        public abstract string EndMagic { get; }

        /// <summary>
        /// Implement this method to get output.
        /// </summary>
        protected abstract string DoGetFullRewriteText(RawRewriteInfo[] infos);

        /// <summary>
        /// Shared marker texts that subclasses may return from StartMagic and EndMagic.
        /// </summary>
        protected const string RawStartMagic = "{{ZPRWMODSTART}} NorvoFen Rewrite start.";
        protected const string RawEndMagic = "{{ZPRWMODEND}} NorvoFen Rewrite end.";

        protected BaseRewriteTextGenerator(IRuntimeBusinessLogicHost host, WebProject webProject, WebPage scopePage, TemplateProject templateProject)
        {
            _host = host;
            _project = webProject;
            _scopePage = scopePage;
            _templateProject = templateProject;
        }

        public WebProject Project
        {
            get { return _project; }
        }

        public IRuntimeBusinessLogicHost Host
        {
            get { return _host; }
        }

        public WebPage ScopePage
        {
            get { return _scopePage; }
        }

        /// <summary>
        /// Escapes regex metacharacters so a stored URL matches literally, e.g. "a.html?x=1"
        /// becomes "a\.html\?x=1".
        /// </summary>
        protected static string EscapeUrlForRegex(string url)
        {
            var result = Regex.Escape(url);

            return result;
        }

        public string GetFullRewriteText()
        {
            var infos = getRawInfos();
            return DoGetFullRewriteText(infos);
        }

        private RawRewriteInfo[] getRawInfos()
        {
            var result = new List<RawRewriteInfo>();
            doGetRawInfos(result);
            return result.ToArray();
        }

        private void doGetRawInfos(ICollection<RawRewriteInfo> result)
        {
            var dbManager = new PageRewriteDBManager(_project);
            var allRewrites = dbManager.GetAllRewrites(PageRewriteDBManager.PageByIDPublicMode.All);
            // Sorts by ID in descending order, so rows with IDs 3, 7 and 5 are emitted as 7, 5, 3.
            allRewrites.Sort((x, y) => -x.ID.CompareTo(y.ID));
            foreach (var rewrite in allRewrites)
            {
                // A row that lacks either side cannot form a redirect, so it is dropped rather
                // than producing an empty rule.
                if (string.IsNullOrEmpty(rewrite.UrlOld))
                    continue;
                if (string.IsNullOrEmpty(rewrite.UrlNew))
                    continue;

                // Every kept rewrite becomes a permanent 301 redirect; no other status is produced
                // here.
                result.Add(new RawRewriteInfo { HttpCode = 301, UrlFrom = rewrite.UrlOld, UrlTo = rewrite.UrlNew });
            }
        }

        protected string Get404Url()
        {
            // Uses the scope page when one is given; otherwise it takes the first active, visible
            // global page of the first active, visible project folder.
            var page404 = _scopePage ?? _project.PageManager.GetFirstGlobalPage(
                _project.PageManager.GetFirstProjectFolder(
                        PageRetrieveActiveMode.OnlyActive,
                        PageRetrieveVisibilityMode.OnlyVisible),
                        PageRetrieveActiveMode.OnlyActive,
                        PageRetrieveVisibilityMode.OnlyVisible);

            // With no candidate page there is no 404 URL, and callers receive null.
            if (page404 == null)
                return null;

            var url404 = _project.PageManager.GetBadUrlAddress(page404, _templateProject);
            return url404;
        }

        protected string MakeFullUrlWithoutServer(string relativeUrl)
        {
            var fullUrl = MakeFullUrl(relativeUrl);
            if (fullUrl.StartsWith("http://"))
            {
                fullUrl = fullUrl.Substring("http://".Length);
            }
            else if (fullUrl.StartsWith("https://"))
            {
                fullUrl = fullUrl.Substring("https://".Length);
            }
            var idx = fullUrl.IndexOf('/');
            if (idx >= 0)
            {
                return fullUrl.Substring(idx);
            }
            return "/";
        }

        protected string MakeFullUrl(string relativeUrl)
        {
            // A null or empty relative URL maps to the site address when one is configured.
            if (string.IsNullOrEmpty(relativeUrl))
            {
                if (!string.IsNullOrEmpty(Project.SettingsGeneral.WwwAddressWithProtocol))
                    return Project.SettingsGeneral.WwwAddressWithProtocol;
            }

            if (relativeUrl != null)
            {
                // Already absolute http or https URLs are returned unchanged.
                if (relativeUrl.StartsWith("http://") || relativeUrl.StartsWith("https://"))
                    return relativeUrl;
            }

            if (!string.IsNullOrEmpty(Project.SettingsGeneral.WwwAddressWithProtocol))
            {
                // Otherwise the relative URL is joined to the configured address by
                // ZlpPathHelper.CombineVirtual.
                return ZlpPathHelper.CombineVirtual(Project.SettingsGeneral.WwwAddressWithProtocol, relativeUrl);
            }

            // With no configured address the input comes back as it is, including null or empty.
            return relativeUrl;
        }
    }

    /// <summary>
    /// Holds one redirect from UrlFrom to UrlTo with its HTTP status; doGetRawInfos sets all three
    /// values.
    /// </summary>
    internal sealed class RawRewriteInfo
    {
        public string UrlFrom { get; set; }

        public string UrlTo { get; set; }

        public int HttpCode { get; set; }
    }
}
