/*
 * Adds a starter article to a page and computes a page's absolute URL on the web server. The
 * starter article uses the style named Text and goes into the first sorted template area. It gets
 * the page's name and a default HTML text, and it is stored with a new paragraph and column only
 * when the area's style rules allow it. The URL is worked out relative to a temporary root page
 * and joined onto the site address unless it is already absolute.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
    public class WebPageController
    {
        private readonly WebProject _project;

        public WebPageController(WebProject project)
        {
            _project = project;
        }

        private WebArticleStyle defaultArticleStyle
        {
            // returns null if no style found
            get
            {

                return _project.StyleManager.GetArticleStyleByName("Text", WebStyleLookupKind.Bubble);
            }
        }

        /// <summary>
        /// Does nothing when the page has no template areas or no Text style exists; when insertion
        /// is not allowed, the prepared article is dropped without being stored.
        /// </summary>
        public void AddDefaultArticleToPage(WebPage page)
        {
            // Quick impl
            WebPageAreaInfoCollection areaInfos = _project.SettingsTemplateLink.PrimaryTemplateProject.GetAreaInfos(page);

            if (areaInfos.AreaInfos.Count > 0)
            {
                WebPageAreaInfo areaInfo = areaInfos.SortedValues[0];
                WebArticleStyle style = this.defaultArticleStyle;

                if (style != null)
                {
                    var article = new WebArticle(page)
                    {
                        PageID = page.ID,
                        AreaName = areaInfo.Name,
                        StyleName = style.Name,
                        MetaInfo = style.PageItemMetaInfo,
                        DontCache = style.DontCachePageItem
                    };

                    article.SetDefaultItemTemplate();
                    article.FillRssFlagFromStyle(style.IncludePageItemInRssFeed);
                    fillDefaultTextsForArticle(page, style, article);

                    // Positions the article after the highest existing item in the area, e.g. a
                    // highest position of 3 gives 4.
                    article.OrderPosition = _project.PageItemManager.GetHighestPageItemPosition(page, areaInfo.Name) + 1;

                    WebPageItemManager.FillDefaultValuesFromStyle(article, null, WebStyleLookupKind.Bubble);

                    if (isInsertionAllowed(page, areaInfo, article))
                    {
                        // A fresh paragraph and column are always created rather than reusing
                        // existing ones; each is stored first so its ID exists before the article
                        // refers to it.
                        WebParagraph paragraph = new WebParagraph(page.WebProject)
                        {
                            AreaName = areaInfo.Name,
                            PageID = page.ID
                        };

                        paragraph.Store(StoreInformation.All);

                        WebParagraphColumn paragraphColumn = new WebParagraphColumn(page.WebProject)
                        {
                            ParagraphID = paragraph.ID,
                            AreaName = areaInfo.Name,
                            PageID = page.ID
                        };

                        paragraphColumn.Store(StoreInformation.All);

                        article.ParagraphID = paragraph.ID;
                        article.ParagraphColumnID = paragraphColumn.ID;
                        article.Store(StoreInformation.All);
                    }
                }
            }
        }

        private static void fillDefaultTextsForArticle(WebPage page, WebStyleBase style, WebArticle article)
        {
            article.Name = page.NameOrTitle;

            // Only the first HTML-typed field of the style receives the default text; if there is
            // none, only the name is set.
            var htmlFieldDefinition = style.FieldDefinitions.FirstOrDefault(fieldDef => fieldDef.IsHtmlFieldType);

            if (htmlFieldDefinition != null)
            {
                article.Values[htmlFieldDefinition.Name] = Properties.Resources.WebPageController_fillDefaultTextsForArticle_DefaultText;
            }
        }

        private bool isInsertionAllowed(WebPage page, WebPageAreaInfo areaInfo, WebArticle article)
        {
            // allow insertion if no constraints are set in template file
            List<String> validStyleNames = new List<string>(_project.PageManager.GetValidArticleStyleNames(page, areaInfo.Name, true));

            if (validStyleNames.Count > 0)
            {
                // When the area lists allowed styles, a style outside the list is still accepted
                // if its visibility is internal.
                if (!validStyleNames.Contains(article.StyleName))
                {
                    WebArticleStyle style = article.GetStyle(WebStyleLookupKind.Bubble);

                    return style.VisibilityKind == WebStyleVisibilityKind.Internal;
                }
            }
            return true;
        }


        public string GetAbsolutePageUrlOnWebserver(WebPage page, NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities.TemplateProject templateProject, NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation)
        {
            // A temporary in-memory page with folder name "/" in the same project folder is the
            // starting point, so rawUrl is relative from there; the template project is passed as
            // both source and destination.
            String rawUrl = _project.PageManager.GetRelativeVirtualPageUrlFromTo(new WebPage(page.ProjectFolder) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = page.ProjectFolder }, page, 
                templateProject, templateProject, storeInformation, true);

            if (NorvoFen.LegacyRuntimeBase.Sys.UrlAbsoluter.IsAbsoluteUrl(rawUrl))
                return rawUrl;

            // A relative URL is joined onto the configured site address, which includes the
            // protocol.
            String wwwAddress = _project.SettingsGeneral.WwwAddressWithProtocol;

            String combinedUrl = ZlpPathHelper.CombineVirtual(wwwAddress, rawUrl);
            
            return combinedUrl;
        }
    }

}
