/*
 * Locates and names a project's RSS feed from page or global attributes for the generator and for
 * GetFeedInfo. Every attribute lookup goes through IntelligentGetAttributeValue, which reads the
 * scope page's inherited attributes when a scope page exists and the project's global attributes
 * otherwise. The feed's file path and URLs are computed on each access. Each one builds a
 * temporary in-memory page from rss_foldername, rss_filename and the project folder of the scope
 * page, or the default folder, and asks the page manager for its output path or URL.
 */
using System;
using System.IO;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss
{
    public class RssGeneratorBase
    {
        #region Private fields

        private WebProject _project;
        /// <summary>
        /// Cloned in the constructor so later changes by the caller do not reach the generator;
        /// when it is null, OutputFlavor reads as All.
        /// </summary>
        private readonly StoreInformation _storeInformation;

        #endregion
        public RssGeneratorBase(WebProject project, WebPage scopePage, StoreInformation storeInformation)
        {
            _project = project;
            _storeInformation = storeInformation?.Clone();
            ScopePage = scopePage;
        }
        protected WebPage ScopePage { get; }
        protected OutputFlavor OutputFlavor => _storeInformation?.OutputFlavor ?? OutputFlavor.All;

        /// <summary>
        /// Prefers the first active, visible project folder and falls back to the first active one
        /// of any visibility; the result may still be null.
        /// </summary>
        protected WebProjectFolder GetDefaultProjectFolder()
        {
            return _project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
                    ?? _project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.All);
        }

        #region RssFilePath

        /// <summary>
        /// The absolute output file of the feed, computed with the Output flavor whatever the
        /// generator's own flavor is, from the configured folder and file name.
        /// </summary>
        internal FileInfo RssFilePath
        {
            get
            {
                var si = _storeInformation?.CloneAsOutputFlavor(OutputFlavor.Output);
                return _project.PageManager.GetAbsolutePageOutputFilePath(
                    new WebPage(_project.PageManager)
                    {
                        IsTemporaryInMemoryOnly = true,
                        FolderName = rssFolderName,
                        FileName = rssFileNameWithoutExtension,
                        FileType = rssFileExtension,
                        ProjectFolder = (ScopePage == null) ? GetDefaultProjectFolder() : ScopePage.ProjectFolder,
                    },
                    _project.GetLayout(false),
                    si);
            }
        }

        private string rssFileNameWithoutExtension
        {
            get { return ZetaShortPaths.ZspPathHelper.GetFileNameWithoutExtension(RssFileName); }
        }

        /// <summary>
        /// rss_filename, or rss-feed.xml when unset. It is split into name and extension for the
        /// temporary page, and is also cut from the absolute URL to get the feed folder for article
        /// media.
        /// </summary>
        protected string RssFileName
        {
            get
            {
                var fileName = IntelligentGetAttributeValue("rss_filename");
                if (!String.IsNullOrEmpty(fileName))
                {
                    return fileName;
                }
                return "rss-feed.xml";
            }
        }

        /// <summary>
        /// rss_foldername, or the root folder / when unset.
        /// </summary>
        private string rssFolderName
        {
            get
            {
                var folderName = IntelligentGetAttributeValue("rss_foldername");
                return String.IsNullOrEmpty(folderName) ? "/" : folderName;
            }
        }

        private string rssFileExtension
        {
            get { return ZetaShortPaths.ZspPathHelper.GetExtension(RssFileName); }
        }

        #endregion

        #region GetFeedInfo()

        /// <summary>
        /// Collects the feed's name, URLs and path as seen from pageFrom; the file URL parts are
        /// null when RSS generation is switched off.
        /// </summary>
        public RssFeedInformation GetFeedInfo(WebPage pageFrom)
        {
            return new RssFeedInformation
            {
                ScopePage = ScopePage,
                PageFrom = pageFrom,
                RssFeedName = GetRssFeedName(),
                RssFeedUrl = getRssFeedUrl(pageFrom),
                RssFilePath = RssFilePath,
                RssFileUrl = getRssFileUrl(pageFrom)
            };
        }

        /// <summary>
        /// rss_url_alias, when set, replaces the relative file URL.
        /// </summary>
        private string getRssFeedUrl(WebPage pageFrom)
        {
            var rssFeedUrl = IntelligentGetAttributeValue("rss_url_alias");
            return !String.IsNullOrEmpty(rssFeedUrl) ? rssFeedUrl : getRssFileUrl(pageFrom);
        }
        /// <summary>
        /// get the rss feed name: First find a attribute with the name
        /// 'rss_name'. If this attribute wasn't found, use the attribute 'web_name'.
        /// </summary>
        protected string GetRssFeedName()
        {
            return IntelligentGetAttributeValueOrAFallBackAttributeValue("rss_name", "web_name");
        }

        /// <summary>
        /// The URL from pageFrom to the feed file; with no pageFrom, the temporary feed page is
        /// both start and target.
        /// </summary>
        private string getRssFileUrl(WebPage pageFrom)
        {
            if (
                _project.SettingsGeneral.RssGenerationOption ==
                ProjectRssGenerationOption.DoNotGenerateRssFeed
                )
            {
                return null;
            }

            var dummyPage = new WebPage(_project.PageManager)
            {
                IsTemporaryInMemoryOnly = true,
                FolderName = rssFolderName,
                FileName = rssFileNameWithoutExtension,
                FileType = rssFileExtension,
                ProjectFolder = (ScopePage == null) ? GetDefaultProjectFolder() : ScopePage.ProjectFolder,
            };
            var layout = _project.GetLayout(false);
            var virtualPageUrl =
                _project.PageManager.GetRelativeVirtualPageUrlFromTo(pageFrom ?? dummyPage, dummyPage, layout, _storeInformation, false, false);
            return virtualPageUrl;
        }

        /// <summary>
        /// The absolute feed URL, made by joining the feed's virtual output path to the project's
        /// address with protocol. It is null when RSS is switched off, and callers use that null to
        /// skip the self link and relative-URL fixing.
        /// </summary>
        protected string GetRssFileUrlAbsolute()
        {
            if (
                _project.SettingsGeneral.RssGenerationOption ==
                ProjectRssGenerationOption.DoNotGenerateRssFeed
                )
            {
                return null;
            }

            var dummyPage = new WebPage(_project.PageManager)
            {
                IsTemporaryInMemoryOnly = true,
                FolderName = rssFolderName,
                FileName = rssFileNameWithoutExtension,
                FileType = rssFileExtension,
                ProjectFolder = (ScopePage == null) ? GetDefaultProjectFolder() : ScopePage.ProjectFolder,
            };
            var layout = _project.GetLayout(false);
            var virtualPageUrl =
                WebPageManager.GetVirtualRelativePageOutputFilePath(dummyPage, layout, true,
                    false);
            var absoluteFileUrl =
                ZetaShortPaths.ZspPathHelper.CombineVirtual(_project.SettingsGeneral.WwwAddressWithProtocol,
                    virtualPageUrl);
            return absoluteFileUrl;
        }

        #endregion

        #region IntelligentGetAttributeValueOrAFallBackAttributeValue()

        /// <summary>
        /// Returns name1's value unless it is null or empty, and otherwise name2's; for example,
        /// rss_name and then web_name.
        /// </summary>
        protected string IntelligentGetAttributeValueOrAFallBackAttributeValue(string name1, string name2)
        {
            var value = IntelligentGetAttributeValue(name1);

            return !String.IsNullOrEmpty(value) ? value : IntelligentGetAttributeValue(name2);
        }

        #endregion

        #region IntelligentGetAttributeValue()

        /// <summary>
        /// The global lookup passes an empty string as its default.
        /// </summary>
        protected string IntelligentGetAttributeValue(string name)
        {
            if (ScopePage != null)
            {
                return ScopePage.GetInheritedAttributeValue(name);
            }

            return _project.AttributeManager.GetGlobalAttribute(name, "");
        }

        #endregion
    }
}
