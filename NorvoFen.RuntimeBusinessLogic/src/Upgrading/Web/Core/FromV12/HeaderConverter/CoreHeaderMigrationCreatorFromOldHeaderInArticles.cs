/*
 * Migrates a page's old header, kept as separate header articles, into one sliding-page-header
 * article. The public method first looks for a new header article on the page. If there is none,
 * it creates one in the area named by the header style's default, copies the image, title and text
 * of the old articles into numbered header keys, and then blanks and deletes the old articles. If
 * a header already exists, it compares the old articles against the last ProcessedHeaderInfo
 * recorded for that header, or for one it inherits from, and skips the page when the values match;
 * otherwise it refills the existing header. Each migration returns a ProcessedHeaderInfo with a
 * snapshot of the header's values, which later calls receive back in processedHeaderInfos.
 */
namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter {
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NorvoFen.CommonInterfaces;
    using NorvoFen.RuntimeBusinessLogic.AppHost;
    using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Tools;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Article;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

    using Ralvenor.VoyagerLibrary.Common;

    #endregion Using Directives

    /// <summary>
    /// Holds only the host and project given to the constructor. Each call builds its own locator
    /// and layout helper, so one instance can serve many pages.
    /// </summary>
    internal sealed class CoreHeaderMigrationCreatorFromOldHeaderInArticles {
        #region Constructors (1) 

        public CoreHeaderMigrationCreatorFromOldHeaderInArticles(IRuntimeBusinessLogicHost host, WebProject project) {
            _host = host;
            _project = project;
        }

        #endregion Constructors 

        #region Methods (5) 

        // Public Methods (1) 

        public ProcessedHeaderInfo CreateNewHeaderFromOldHeaderInArticlesOnPage(WebPage page, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos) {
            // A non-null result means the page already has a new-style header. The two branches
            // differ mainly in whether a header is created or the existing one is refilled.
            WebPageItem newHeader = HeaderHelper.GetNewHeaderArticleOnPage(page);
            if (newHeader == null) {
                HeaderOnPageLocator locator = new HeaderOnPageLocator(_host, _project);
                // An empty array means there is nothing to migrate, and the method returns null
                // without creating anything.
                WebArticle[] oldHeaderArticles = locator.CheckGetLocaleHeaderOnPage(page);
                if (oldHeaderArticles.Length > 0) {
                    // Without a sliding-page-header style, no header is created and null is
                    // returned.
                    WebArticleStyle headerArticleStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader,
                        WebStyleLookupKind.Bubble);
                    if (headerArticleStyle != null) {
                        // Passes a null layout when the project has no layout defined, instead of
                        // reading Layout unconditionally.
                        Layout layoutForStylesAndAreas = _project.SettingsLayout.IsLayoutDefined ? _project.SettingsLayout.Layout : null;
                        LayoutItemReadWriterHelperController helpCtrLayout = new LayoutItemReadWriterHelperController(_host, _project, layoutForStylesAndAreas);
                        // The style's default for _areaLookupUniqueID is resolved to an area name.
                        // A null result falls back to "Header", but an empty string stops the
                        // migration at the check below.
                        string headerArea = ConvertHelper.ToString(helpCtrLayout.GetItemFromTemplateOrLayout(
                            headerArticleStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";
                        if (!string.IsNullOrEmpty(headerArea)) {
                            WebArticle createdNewHeader = WebProjectCreationController.CreateNewArticle(page, headerArea, headerArticleStyle, false);
                            WebPageItemManager.FillDefaultValuesFromStyle(createdNewHeader, headerArticleStyle, WebStyleLookupKind.Bubble);
                            // The old articles are cast to the base item type that the copy helper
                            // expects.
                            WebPageItem[] oldHeaderArticlesArray = oldHeaderArticles.Cast<WebPageItem>().ToArray<WebPageItem>();
                            // After this call the old articles have been emptied and deleted, so
                            // the returned OldHeaderArticleInfos refers to items that no longer
                            // hold their values.
                            coreCopyOldHeaderArticlesToNewHeaderArticle(oldHeaderArticlesArray, createdNewHeader);
                            // DoNotInherit is applied before the final Store. The attribute and
                            // layout migrations call Inherit instead.
                            createdNewHeader.DoNotInherit();
                            createdNewHeader.Store();
                            // The snapshot of Values stored here is what equalsInfoInArticles
                            // later compares, key by key, on a following run.
                            return new ProcessedHeaderInfo {
                                OldHeaderLocation = HeaderLocation.Article,
                                CreatedPageItemID = createdNewHeader.ID,
                                Page = page,
                                CreatedPageItemValues = (StringObjectDictionary)createdNewHeader.Values.Clone(),
                                OldHeaderArticleInfos = oldHeaderArticles
                            };
                        }
                    }
                }
                return null;
            }
            else {
                // A header whose recorded snapshot still matches the old articles is left
                // untouched, and null tells the caller nothing was done.
                if (equalsInfoInArticles(newHeader, processedHeaderInfos)) {
                    return null;
                }
                else {
                    // The cast assumes the header found on the page is a WebArticle; any other
                    // item type throws here.
                    WebArticle newHeaderArticle = (WebArticle)newHeader;
                    HeaderOnPageLocator locator = new HeaderOnPageLocator(_host, _project);
                    WebArticle[] oldHeaderArticles = locator.CheckGetLocaleHeaderOnPage(page);
                    if (oldHeaderArticles.Length > 0) {
                        WebArticleStyle headerArticleStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader,
                            WebStyleLookupKind.Bubble);
                        if (headerArticleStyle != null) {
                            // This branch reads Layout directly, without the IsLayoutDefined check
                            // used when creating a header.
                            Layout layoutForStylesAndAreas = _project.SettingsLayout.Layout;
                            LayoutItemReadWriterHelperController helpCtrLayout = new LayoutItemReadWriterHelperController(_host, _project, layoutForStylesAndAreas);
                            string headerArea = ConvertHelper.ToString(helpCtrLayout.GetItemFromTemplateOrLayout(
                                headerArticleStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";
                            if (!string.IsNullOrEmpty(headerArea)) {
                                WebPageItem[] oldHeaderArticlesArray = oldHeaderArticles.Cast<WebPageItem>().ToArray<WebPageItem>();
                                // Only the header-* keys written by coreFillValues are replaced;
                                // other values already on the existing header stay as they are.
                                coreCopyOldHeaderArticlesToNewHeaderArticle(oldHeaderArticlesArray, newHeaderArticle);
                                newHeaderArticle.DoNotInherit();
                                newHeaderArticle.Store();
                                return new ProcessedHeaderInfo {
                                    OldHeaderLocation = HeaderLocation.Article,
                                    CreatedPageItemID = newHeaderArticle.ID,
                                    Page = page,
                                    CreatedPageItemValues = (StringObjectDictionary)newHeaderArticle.Values.Clone(),
                                    OldHeaderArticleInfos = oldHeaderArticles
                                };
                            }
                        }
                    }
                    return null;
                }
            }
        }

        // Private Methods (4) 

        private bool equalsInfoInArticles(WebPageItem existingHeader, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos) {
            // LastOrDefault means the most recent record wins when several match. A record matches
            // when its created item is this header, or one it inherits from, and it came from an
            // article migration.
            ProcessedHeaderInfo machingProcessedHeaderInfo = processedHeaderInfos
                .LastOrDefault(i => HeaderHelper.IsSameArticleOrInheritingFrom(i.CreatedPageItemID, existingHeader) && i.OldHeaderLocation == HeaderLocation.Article);
            if (machingProcessedHeaderInfo != null) {
                HeaderOnPageLocator locator = new HeaderOnPageLocator(_host, _project);
                // The old articles are looked up again on the header's own page rather than on a
                // page passed in.
                WebArticle[] oldHeaderArticles = locator.CheckGetLocaleHeaderOnPage(existingHeader.Page);
                if (oldHeaderArticles.Length > 0) {
                    StringObjectDictionary oldHeaderArticlesValues = new StringObjectDictionary();
                    coreFillValues(oldHeaderArticles, oldHeaderArticlesValues);
                    // The key counts must agree before any value is compared. For example, two
                    // active old articles give seven keys (three per article plus header-count),
                    // so the snapshot must also hold exactly seven.
                    if (oldHeaderArticlesValues.Count == machingProcessedHeaderInfo.CreatedPageItemValues.Count) {
                        foreach (string key in oldHeaderArticlesValues.Keys) {
                            // Null on either side counts as an empty string, and values are
                            // compared as text ignoring case, so an int header-count of 2 equals a
                            // stored "2".
                            string oldValue = (oldHeaderArticlesValues[key] ?? String.Empty).ToString();
                            string machingValue = (machingProcessedHeaderInfo.CreatedPageItemValues[key] ?? String.Empty).ToString();
                            bool isEquals = String.Equals(oldValue, machingValue, StringComparison.InvariantCultureIgnoreCase);
                            if (!isEquals) {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fills and stores the new header before the old items are touched, so their values are
        /// read while they still exist.
        /// </summary>
        private static void coreCopyOldHeaderArticlesToNewHeaderArticle(WebPageItem[] oldHeaderPageItems, WebArticle newHeaderArticle) {
            coreFillValues(oldHeaderPageItems, newHeaderArticle.Values);
            newHeaderArticle.Store();

            List<WebPageItem> oldPageItems = oldHeaderPageItems.ToList();
            // Every old item is cleared and stored first, and only then are all of them deleted.
            oldPageItems.ForEach(clearArticle);
            oldPageItems.ForEach(pi => pi.Delete());
        }

        /// <summary>
        /// Items that are not WebArticle are skipped. The keys are copied to an array first because
        /// the loop writes to the same Values collection.
        /// </summary>
        private static void clearArticle(WebPageItem pi) {
            WebArticle aPi = pi as WebArticle;
            if (aPi != null) {
                foreach (string key in aPi.Values.Keys.Cast<string>().ToArray()) {
                    aPi.Values[key] = String.Empty;
                }
                aPi.Store();
            }
        }

        /// <summary>
        /// Only active items are numbered, and inactive ones do not use up a number. For example,
        /// the sequence active, inactive, active writes suffixes 1 and 2 and sets header-count to
        /// 2. Every active item must be a WebArticle, or the cast throws.
        /// </summary>
        private static void coreFillValues(IEnumerable<WebPageItem> oldHeaderPageItems, StringObjectDictionary values) {
            int articleCount = 0;
            int i = 1;
            foreach (WebPageItem oldHeaderPageItem in oldHeaderPageItems) {
                if (oldHeaderPageItem.IsActive) {
                    WebArticle pi = (WebArticle)oldHeaderPageItem;
                    // A non-string value under "Bild" becomes null through the as-cast before
                    // IntelligentBuildObjectIDString is called for ObjectType.Image.
                    values[String.Format("header-image-{0}", i)] =
                        (pi.Values["Bild"] as string).IntelligentBuildObjectIDString(ObjectType.Image);
                    // The title comes from the article's Name, while the description is the "Text"
                    // value passed through unchanged.
                    values[String.Format("header-title-{0}", i)] =
                        pi.Name;
                    values[String.Format("header-description-{0}", i)] =
                        pi.Values["Text"];
                    articleCount++;
                    i++;
                }
            }
            // header-count is always written as an int, even when it is 0 because no item was
            // active.
            values["header-count"] =
                articleCount;
        }

        #endregion Methods 

        #region Fields (2) 

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        #endregion Fields 
    }
    // CoreHeaderMigrationCreatorFromOldHeaderInArticles
}
