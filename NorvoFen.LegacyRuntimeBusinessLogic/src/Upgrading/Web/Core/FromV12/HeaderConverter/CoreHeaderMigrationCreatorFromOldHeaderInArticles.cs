/*
 * Moves a page's legacy header, kept as ordinary articles, into a single sliding-header article.
 * The public method finds the old articles with HeaderOnPageLocator and copies their image, name
 * and text into numbered "header-*" values. The target is either a newly created header article or
 * the one already on the page. The old articles are then emptied and deleted. The method returns a
 * ProcessedHeaderInfo with a snapshot of the header values and the old article list.
 * equalsInfoInArticles checks such earlier snapshots so that pages whose old articles would still
 * give the same values are skipped.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    using System.Collections.Generic;
    using System.Linq;
    using AppHost;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools;
    using Webbing.Base;
    using Webbing.Misc;
    using Webbing.PageItems;
    using Webbing.PageItems.Articles;
    using Webbing.PageItems.Common;
    using Webbing.Pages;
    using Webbing.Projects;
    using Webbing.Projects.Create;
    using Webbing.Styles;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.Collections;
    using NorvoFen.CommonInterfaces;

    internal sealed class CoreHeaderMigrationCreatorFromOldHeaderInArticles
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreHeaderMigrationCreatorFromOldHeaderInArticles"/> class.
        /// </summary>
        public CoreHeaderMigrationCreatorFromOldHeaderInArticles(IRuntimeBusinessLogicHost host, WebProject project)
        {
            _host = host;
            _project = project;
        }

        /// <summary>
        /// Creates the new header from old header in articles on a page.
        /// </summary>
        /// <returns>Returns a processed header info or null.</returns>
        public ProcessedHeaderInfo CreateNewHeaderFromOldHeaderInArticlesOnPage(WebPage page, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos, bool force)
        {
            // The page's existing new-style header picks the path: null means a fresh article is
            // created, otherwise the existing article is updated in place.
            var existingHeader = HeaderHelper.GetNewHeaderArticleOnPage(page);
            if (existingHeader == null)
            {
                // create new header via articles when there is no one

                // ... take articles that contain an image
                var oldHeaderArticles = new HeaderOnPageLocator(_host, _project).CheckGetLocaleHeaderOnPage(page);

                // With no old header articles there is nothing to migrate, so control falls
                // through to return null without creating anything.
                if (oldHeaderArticles.Length > 0)
                {
                    // Without a sliding-header style in the project no article can be built, and
                    // the page is left untouched.
                    var newHeaderStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble);
                    if (newHeaderStyle != null)
                    {
                        var settingsLayout = _project.SettingsLayout;
                        // The layout is used only when the settings report it as both defined and
                        // existing; otherwise null is handed to the helper.
                        var layout = settingsLayout.IsLayoutDefined && settingsLayout.ExistsLayout
                            ? settingsLayout.Layout
                            : null;

                        var helperLayout = new LayoutItemReadWriterHelperController(_host, _project, layout);
                        // The area lookup ID is the style's "_areaLookupUniqueID" default,
                        // resolved through template or layout; when the conversion yields null,
                        // "Header" is used instead.
                        var headerArticleUniqueID = ConvertHelper.ToString(helperLayout.GetItemFromTemplateOrLayout(newHeaderStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";

                        if (!string.IsNullOrEmpty(headerArticleUniqueID))
                        {
                            // prepare new header
                            var newHeaderArticle = WebProjectCreationController.CreateNewArticle(page, headerArticleUniqueID, newHeaderStyle, false);

                            // Style defaults are written first, so the copy below overwrites only
                            // the header keys it produces and every other default stays.
                            WebPageItemManager.FillDefaultValuesFromStyle(newHeaderArticle, newHeaderStyle, WebStyleLookupKind.Bubble);

                            var oldHeaderPageItems = oldHeaderArticles.Cast<WebPageItem>().ToArray();

                            // fill values
                            coreCopyOldHeaderArticlesToNewHeaderArticle(oldHeaderPageItems, newHeaderArticle);

                            // Storing again persists the DoNotInherit change made after the copy.
                            newHeaderArticle.DoNotInherit();
                            newHeaderArticle.Store();

                            // The cloned values become the snapshot that equalsInfoInArticles
                            // compares against on a later run.
                            var oldCreatedPageItemValues = (StringObjectDictionary)newHeaderArticle.Values.Clone();
                            var oldHeaderArticleInfos = oldHeaderArticles;

                            return new ProcessedHeaderInfo()
                            {
                                OldHeaderLocation = HeaderLocation.Article,
                                CreatedPageItemID = newHeaderArticle.ID,
                                Page = page,
                                CreatedPageItemValues = oldCreatedPageItemValues,
                                OldHeaderArticleInfos = oldHeaderArticleInfos,
                            };
                        }
                    }
                }

                return null;
            }
            else
            {
                // update the header based on the data found in articles

                // when they are the same based on creation of an older version of the upgrade routine then ignore this page/header
                if (equalsInfoInArticles(existingHeader, processedHeaderInfos))
                {
                    // The latest matching snapshot for this header equals the values the old
                    // articles would produce now, so a rerun leaves this page as it is.
                    return null;
                }

                // The cast throws if the existing header item is not a WebArticle.
                var existingHeaderArticle = (WebArticle)existingHeader;

                // ... take articles that contain an image
                var oldHeaderArticles = new HeaderOnPageLocator(_host, _project).CheckGetLocaleHeaderOnPage(page);

                if (oldHeaderArticles.Length > 0)
                {
                    var newHeaderStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble);
                    if (newHeaderStyle != null)
                    {
                        // In this branch the layout is read directly from the settings, without
                        // the defined/exists check used on the create path.
                        var layout = _project.SettingsLayout.Layout;
                        var helperLayout = new LayoutItemReadWriterHelperController(_host, _project, layout);
                        var headerArticleUniqueID = ConvertHelper.ToString(helperLayout.GetItemFromTemplateOrLayout(newHeaderStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";

                        // Here the resolved ID only gates the update; the existing article keeps
                        // its own identity.
                        if (!string.IsNullOrEmpty(headerArticleUniqueID))
                        {
                            var oldHeaderPageItems = oldHeaderArticles.Cast<WebPageItem>().ToArray();

                            // fill values
                            coreCopyOldHeaderArticlesToNewHeaderArticle(oldHeaderPageItems, existingHeaderArticle);

                            existingHeaderArticle.DoNotInherit();
                            existingHeaderArticle.Store();

                            var oldCreatedPageItemValues = (StringObjectDictionary)existingHeaderArticle.Values.Clone();
                            var oldHeaderArticleInfos = oldHeaderArticles;

                            return new ProcessedHeaderInfo()
                            {
                                OldHeaderLocation = HeaderLocation.Article,
                                CreatedPageItemID = existingHeaderArticle.ID,
                                Page = page,
                                CreatedPageItemValues = oldCreatedPageItemValues,
                                OldHeaderArticleInfos = oldHeaderArticleInfos,
                            };
                        }
                    }
                }

                // Also reached when the page already has a header but no old articles or no header
                // style are found.
                return null;
            }
        }

        /// <summary>
        /// Equalses the info in articles.
        /// </summary>
        /// <param name="processedHeaderInfos">The processed header infos.</param>
        /// <returns>Returns true when equal.</returns>
        private bool equalsInfoInArticles(WebPageItem existingHeader, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos)
        {
            var processedHeaderInfo = processedHeaderInfos
                .LastOrDefault(i => HeaderHelper.IsSameArticleOrInheritingFrom(i.CreatedPageItemID, existingHeader) && i.OldHeaderLocation == HeaderLocation.Article);

            if (processedHeaderInfo != null)
            {
                var oldHeaderArticles = new HeaderOnPageLocator(_host, _project).CheckGetLocaleHeaderOnPage(existingHeader.Page);

                if (oldHeaderArticles.Length > 0)
                {
                    var foundHeaderInfoValues = new StringObjectDictionary();
                    coreFillValues(oldHeaderArticles, foundHeaderInfoValues);

                    if (foundHeaderInfoValues.Count == processedHeaderInfo.CreatedPageItemValues.Count)
                    {
                        foreach (var key in foundHeaderInfoValues.Keys)
                        {
                            // Null values compare as empty strings, and ToString lets the integer
                            // "header-count" be compared as text.
                            var foundHeaderItemValueString = (foundHeaderInfoValues[key] ?? string.Empty).ToString();
                            var currentHeaderItemValueString = (processedHeaderInfo.CreatedPageItemValues[key] ?? string.Empty).ToString();

                            if (string.Equals(foundHeaderItemValueString, currentHeaderItemValueString, System.StringComparison.InvariantCultureIgnoreCase) == false)
                            {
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
        /// Copies the header to new header.
        /// </summary>
        private static void coreCopyOldHeaderArticlesToNewHeaderArticle(WebPageItem[] oldHeaderPageItems, WebArticle newHeaderArticle)
        {
            coreFillValues(oldHeaderPageItems, newHeaderArticle.Values);
            newHeaderArticle.Store();

            // delete articles
            var oldHeaderPageItemList = oldHeaderPageItems.ToList();
            oldHeaderPageItemList.ForEach(clearArticle);
            oldHeaderPageItemList.ForEach(pi => pi.Delete());
        }

        /// <summary>
        /// Clears the article.
        /// </summary>
        private static void clearArticle(WebPageItem pi)
        {
            // Items that are not WebArticle are not cleared here, but the caller still deletes
            // them.
            var article = pi as WebArticle;
            if (article != null)
            {
                // Keys are copied to an array first so the loop does not enumerate the collection
                // it is writing to.
                foreach (var articleKey in article.Values.Keys.Cast<string>().ToArray())
                {
                    article.Values[articleKey] = string.Empty;
                }

                article.Store();
            }
        }

        /// <summary>
        /// Core fills the values.
        /// </summary>
        private static void coreFillValues(IEnumerable<WebPageItem> oldHeaderPageItems, StringObjectDictionary values)
        {
            var count = 0;
            var number = 1;
            foreach (var pi in oldHeaderPageItems)
            {
                if (pi.IsActive)
                {
                    var article = (WebArticle)pi;
                    // A "Bild" value that is not a string becomes null through the as cast before
                    // it is turned into an image object ID.
                    values[string.Format("header-image-{0}", number)] = WebHelper.IntelligentBuildObjectIDString(article.Values["Bild"] as string, ObjectType.Image);

                    // The title comes from the article's name rather than from one of its stored
                    // values.
                    values[string.Format("header-title-{0}", number)] = article.Name;

                    values[string.Format("header-description-{0}", number)] = article.Values["Text"];

                    count++;
                    number++;
                }
            }

            values["header-count"] = count;
        }
    }
}
