/*
 * Base for generators that build rewrite rule text from the stored page URL rewrites.
 * GetFullRewriteText loads every rewrite through PageRewriteDBManager and sorts them newest ID
 * first. Each rewrite with both URLs set becomes a 301 RawRewriteInfo, and the list goes to the
 * subclass's DoGetFullRewriteText. Helpers give subclasses attribute values from the scope page or
 * project, a 404 page address, and absolute or server-relative URLs built from the project's WWW
 * address. StartMagic and EndMagic are left to each subclass.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.DB;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Generators
{
    abstract class BaseRewriteTextGenerator
    {
        WebProject _project;
        /// <summary>
        /// Page whose attributes and 404 address are used; null means project-wide lookups.
        /// </summary>
        WebPage _scopePage;
        /// <summary>
        /// Layout passed to GetBadUrlAddress when the 404 address is built.
        /// </summary>
        Layout _layout;

        /// <summary>
        /// Marker texts that subclasses can use.
        /// </summary>
        protected const string RawStartMagic = "{{ZPRWMODSTART}} NorvoFen Rewrite start.";
        protected const string RawEndMagic = "{{ZPRWMODEND}} NorvoFen Rewrite end.";

        public WebProject Project {
            get { return _project; }
        }

        public WebPage ScopePage {
            get { return _scopePage; }
        }

        public abstract string StartMagic { get; }
        public abstract string EndMagic { get;}

        protected BaseRewriteTextGenerator(WebProject project, WebPage scopePage, Layout layout)
        {
            this._project = project;
            this._scopePage = scopePage;
            this._layout = layout;
        }

        /// <summary>
        /// Escapes regex metacharacters so that the URL matches literally; for example /a.b?c
        /// becomes /a\.b\?c.
        /// </summary>
        protected static string EscapeUrlForRegex(string url)
        {
            return Regex.Escape(url);
        }

        public string GetFullRewriteText()
        {
            var infos = getRawInfos();
            return DoGetFullRewriteText(infos);
        }

        protected abstract string DoGetFullRewriteText(IEnumerable<RawRewriteInfo> infos);

        private RawRewriteInfo[] getRawInfos()
        {
            var result = new List<RawRewriteInfo>();
            doGetRawInfos(result);
            return result.ToArray();
        }

        private void doGetRawInfos(ICollection<RawRewriteInfo> result)
        {
            var pageManager = new PageRewriteDBManager(_project);
            var rewrites = pageManager.GetAllRewrites(PageRewriteDBManager.PageByIDPublicMode.All);
            // Sorts descending by ID, so the newest rewrite comes first. Example: IDs 2, 9 and 5
            // come out as 9, 5, 2.
            rewrites.Sort(delegate(PageRewriteInfo x, PageRewriteInfo y) {
                return -1 * x.ID.CompareTo(y.ID);
            });
            foreach (var rewrite in rewrites)
            {
                // Rewrites that lack either URL produce no rule; all others become permanent 301
                // redirects.
                if (!string.IsNullOrEmpty(rewrite.UrlOld) && !string.IsNullOrEmpty(rewrite.UrlNew))
                {
                    result.Add(new RawRewriteInfo { 
                        HttpCode = 301,
                        UrlFrom = rewrite.UrlOld,
                        UrlTo = rewrite.UrlNew,
                    });
                }
            }
        }

        /// <summary>
        /// With a scope page the attribute is searched from that page through inheritance,
        /// otherwise at project level; the result is null when the attribute is not found.
        /// </summary>
        protected string GetAttribute(string name)
        {
            var mgr = _project.AttributeManager;
            if (_scopePage != null)
            {
                var attr = mgr.GetAttributeByName(_scopePage, name, AttributeSearchMode.SearchInheritance, false);
                return attr == null ? null : attr.Value;
            }

            {
                var attr = mgr.GetAttributeByName(name, AttributeSearchMode.SearchInheritance, false);
                return attr == null ? null : attr.Value;
            }
        }

        protected string Get404Url()
        {
            // Without a scope page, the first active visible global page in the first active
            // visible project folder is used; if there is none, the result is null.
            var candidate = _scopePage ?? _project.PageManager.GetFirstGlobalPage(_project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible), PageActiveMode.Active, PageVisibleMode.Visible);
            return candidate == null ? null : _project.PageManager.GetBadUrlAddress(candidate, _layout, false);
        }

        protected string MakeFullUrlWithoutServer(string relativeUrl)
        {
            var addr = MakeFullUrl(relativeUrl);
            if (addr.StartsWith("http://"))
            {
                addr = addr.Substring("http://".Length);
            }
            else if (addr.StartsWith("https://"))
            {
                addr = addr.Substring("https://".Length);
            }

            var slashPos = addr.IndexOf('/');
            return slashPos < 0 ? "/" : addr.Substring(slashPos);
        }
        /// <summary>
        /// Empty input returns the project WWW address itself. Absolute http or https URLs pass
        /// through unchanged. Any other URL is joined to the WWW address, or returned as it is when
        /// no address is set.
        /// </summary>
        protected string MakeFullUrl(string relativeUrl)
        {
            if ((string.IsNullOrEmpty(relativeUrl) && !string.IsNullOrEmpty(Project.SettingsGeneral.WwwAddressWithProtocol)))
            {
                return Project.SettingsGeneral.WwwAddressWithProtocol;
            }

            if (relativeUrl != null && (relativeUrl.StartsWith("http://") || relativeUrl.StartsWith("https://")))
            {
                return relativeUrl;
            }

            return !string.IsNullOrEmpty(Project.SettingsGeneral.WwwAddressWithProtocol)
                ? ZetaShortPaths.ZspPathHelper.CombineVirtual(Project.SettingsGeneral.WwwAddressWithProtocol, relativeUrl)
                : (relativeUrl);
        }
    }

    /// <summary>
    /// One redirect rule: the HTTP status code and the URL it redirects from and to.
    /// </summary>
    sealed class RawRewriteInfo
    {
        public string UrlFrom { get; set; }
        public string UrlTo { get; set; }
        public int HttpCode { get; set; }
    }
}
