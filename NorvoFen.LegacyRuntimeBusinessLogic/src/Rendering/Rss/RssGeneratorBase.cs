/*
 * Works out where an RSS feed file lives and how it is named and linked, using attributes of the
 * scope page or, without one, the project's global attributes. Each path and URL is computed
 * through a WebPage flagged IsTemporaryInMemoryOnly that stands for the feed file in the
 * configured folder. The page manager then turns that page into a file path, a URL relative to a
 * given page, or an absolute URL. Nothing is cached: every getter repeats the attribute lookups.
 */
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss
{
    public class RssGeneratorBase
    {
        #region Fields

        private readonly WebPage _scopePage;
        private readonly StoreInformation _storeInformation;
        private readonly TemplateProject _templateProject;
        private readonly WebProject _webProject;

        #endregion

        #region Construction

        public RssGeneratorBase(WebProject webProject, WebPage scopePage, StoreInformation storeInformation, TemplateProject templateProject)
        {
            _webProject = webProject;
            _scopePage = scopePage;
            // The stored value is what Clone() returns, not the caller's instance.
            _storeInformation = storeInformation.Clone();
            _templateProject = templateProject;
        }

        #endregion

        #region Properties
        protected WebProject WebProject
        {
            get { return _webProject; }
        }

        protected WebPage ScopePage
        {
            get { return _scopePage; }
        }

        protected StoreInformation StoreInformation
        {
            get { return _storeInformation; }
        }

        protected TemplateProject TemplateProject
        {
            get { return _templateProject; }
        }

        protected ZlpFileInfo RssFilePath
        {
            get
            {
                StoreInformation storeinfo = StoreInformation.Clone();
                // For this file path, AllFlavors is swapped for the OutputFlavor value on the
                // result of a further Clone().
                if (storeinfo.OutputFlavor == OutputFlavor.AllFlavors)
                    storeinfo.OutputFlavor = OutputFlavor.OutputFlavor;

                // The project folder is the scope page's or, with no scope page, the project's
                // first active and visible folder. GetRssFileUrl and GetRssFileUrlAbsolute build
                // the same page and must stay in step with this one.
                return WebProject.PageManager.GetAbsolutePageOutputFilePath(
                    new WebPage(WebProject.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = rssFolderName, FileName = rssFileNameWithoutExtension, FileType = rssFileExtension, ProjectFolder = _scopePage == null ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : _scopePage.ProjectFolder },
                    TemplateProject,
                    storeinfo);
            }
        }

        private string rssFileNameWithoutExtension
        {
            get { return ZlpPathHelper.GetFileNameWithoutExtension(RssFileName); }
        }

        protected string RssFileName
        {
            get
            {

                string ret = IntelligentGetAttributeValue("rss_filename");
                if (!string.IsNullOrEmpty(ret))
                    return ret;
                // With no rss_filename attribute the name is rss-feed.xml, which the helpers split
                // into rss-feed as the file name and its extension as the file type.
                return "rss-feed.xml";
            }
        }

        private string rssFolderName
        {
            get
            {
                string ret = IntelligentGetAttributeValue("rss_foldername");
                if (!string.IsNullOrEmpty(ret))
                    return ret;
                // With no rss_foldername attribute the feed goes to the folder given as /.
                return "/";
            }
        }

        private string rssFileExtension
        {
            get { return ZlpPathHelper.GetExtension(RssFileName); }
        }

        #endregion

        #region Members

        public RssFeedInformation GetFeedInfo(WebPage pageFrom)
        {
            return new RssFeedInformation
                       {
                           ScopePage = ScopePage,
                           PageFrom = pageFrom,
                           RssFeedName = GetRssFeedName(),
                           RssFeedUrl = GetRssFeedUrl(pageFrom),
                           RssFilePath = RssFilePath,
                           RssFileUrl = GetRssFileUrl(pageFrom),
                       };
        }

        public string GetRssFeedUrl(WebPage pageFrom)
        {
            // A non-empty rss_url_alias wins and is returned even when the project is set not to
            // generate a feed.
            string url = IntelligentGetAttributeValue("rss_url_alias");
            if (!String.IsNullOrEmpty(url))
                return url;
            return GetRssFileUrl(pageFrom);
        }

        public string GetRssFeedName()
        {
            // rss_name falls back to web_name only when it is null or empty.
            return IntelligentGetAttributeValueOrAFallBackAttributeValue("rss_name", "web_name");
        }

        private string GetRssFileUrl(WebPage pageFrom)
        {
            // Returns null when feed generation is turned off, so GetRssFeedUrl without an alias,
            // and GetFeedInfo, can yield a null URL.
            if (WebProject.SettingsGeneral.RssGenerationOption == ProjectRssGenerationOption.DoNotGenerateRssFeed)
                return null;
            var pageTo = new WebPage(WebProject.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = rssFolderName, FileName = rssFileNameWithoutExtension, FileType = rssFileExtension, ProjectFolder = _scopePage == null ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : _scopePage.ProjectFolder };
            // A null pageFrom makes the feed page its own origin.
            string relUrl = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(pageFrom ?? pageTo, pageTo, TemplateProject, TemplateProject, StoreInformation, false);
            return relUrl;
        }

        protected string GetRssFileUrlAbsolute()
        {
            if (WebProject.SettingsGeneral.RssGenerationOption == ProjectRssGenerationOption.DoNotGenerateRssFeed)
                // ReSharper disable once ReturnNullFromProtectedMethod
                return null;
            var pageTo = new WebPage(WebProject.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = rssFolderName, FileName = rssFileNameWithoutExtension, FileType = rssFileExtension, ProjectFolder = _scopePage == null ? WebProject.PageManager.GetFirstProjectFolder(PageRetrieveActiveMode.OnlyActive, PageRetrieveVisibilityMode.OnlyVisible) : _scopePage.ProjectFolder };
            // The page is built as in GetRssFileUrl, but its virtual output path is joined onto
            // the web address with protocol instead of being made relative to a page.
            string virtPath = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(pageTo, TemplateProject, true);
            string absoluteWww = WebProject.SettingsGeneral.WwwAddressWithProtocol;
            string absoluteUrl = ZlpPathHelper.CombineVirtual(absoluteWww, virtPath);
            return absoluteUrl;
        }

        protected string IntelligentGetAttributeValueOrAFallBackAttributeValue(string name1, string name2)
        {
            string desvalue = IntelligentGetAttributeValue(name1);
            if (!string.IsNullOrEmpty(desvalue))
                return desvalue;
            return IntelligentGetAttributeValue(name2);
        }

        protected string IntelligentGetAttributeValue(string name)
        {
            // A scope page answers with its inherited value; only without one is the project's
            // global attribute used.
            if (ScopePage != null)
                return ScopePage.GetInheritedAttributeValue(name);
            return WebProject.AttributeManager.LookupGlobalAttributeValue(name);
        }
        #endregion
    }
}
