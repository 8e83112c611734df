/*
 * Adds a starter text article to a new page unless the page's project folder turns this off. The
 * article goes into the first area of the page template with the "Text" style. If the area allows
 * that style, the code reuses the area's last container or creates one, then stores a new
 * paragraph, a paragraph column and finally the article. Each item is linked by the IDs of those
 * stored before it, so the Store calls must keep this order.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
    public sealed class WebPageNewArticleController
    {
        private readonly WebProject project;

        public WebPageNewArticleController(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Names the article after the page and puts the default text into the first HTML field of
        /// the style only. A style with no HTML field gets no text.
        /// </summary>
        private static void fillDefaultTextsForArticle(WebPage page, WebArticleStyle style, WebArticle article)
        {
            article.Name = page.TitleOrName;

            foreach (var fd in style.FieldDefinitions)
            {
                if (!fd.IsHtmlFieldType)
                {
                    continue;
                }

                article.Values[fd.Name] = Resources.WebPageController_fillDefaultTextsForArticle_DefaultText;
                break;
            }
        }

        public void AddDefaultArticleToPage(StoreInformation storeInformation, WebPage page)
        {
            // Only an explicit false stops here; a page without a project folder gives null, which
            // is not false, so the article is added.
            if (page.ProjectFolder?.ProjectFolderAddNewArticleOnNewPage == false)
            {
                return;
            }

            LogCentral.SafeLogInfo("Seite mit ID {0}.", page.ID);

            // Ensure area info (never null)
            var pageInfo = PageTemplateFileManager.GetPageTemplateInfo(page);

            // Ensure there is at least one area
            if (pageInfo.AreaInfos.Any())
            {
                // Only the first area receives the article, and a template with no areas gets
                // nothing.
                var pageTemplateAreaInfo = pageInfo.AreaInfos[0];
                var style = this.defaultArticleStyle;

                if (style == null)
                {
                    return;
                }

                var article = new WebArticle(page)
                               {
                                   PageID = page.ID,
                                   AreaName = pageTemplateAreaInfo.Name,
                                   StyleName = style.Name,
                                   EditorType = style.EditorType
                               };
                article.SetDefaultItemTemplate();

                article.FillThingsFromStyle(style);

                fillDefaultTextsForArticle(page, style, article);
                // One past the value GetHighestArticlePosition returns, so 4 gives 5.
                article.OrderPosition = this.project.ArticleManager.GetHighestArticlePosition(page, pageTemplateAreaInfo.Name) + 1;

                WebArticleManager.FillDefaultValuesFromStyle(article);

                // When the style is not allowed in the area, nothing is stored even though the
                // article object was filled.
                if (this.isInsertionAllowed(page, pageTemplateAreaInfo, article))
                {
                    LogCentral.SafeLogInfo("Gleich wird neuer Paragraph gespeichert.");

                    // A new container is made only when the area has none. Store runs in both
                    // cases so the container has an ID before the paragraph refers to it.
                    var container = page.GetContainers(pageTemplateAreaInfo.Name).LastOrDefault() ?? new WebContainer(page.WebProject)
                                                                             {
                                                                                 AreaName = pageTemplateAreaInfo.Name,
                                                                                 PageID = page.ID
                                                                             };

                    container.Store(storeInformation);

                    // An empty container gives -1, so the first paragraph gets position 0.
                    var highestPosition = container.Paragraphs.MaxBy(p => p.OrderPosition)?.OrderPosition ?? -1;
                    var paragraph = new WebParagraph(page.WebProject)
                                     {
                                         ContainerID = container.ID,
                                         AreaName = pageTemplateAreaInfo.Name,
                                         PageID = page.ID,
                                         OrderPosition = highestPosition + 1
                                     };
                    paragraph.Store(storeInformation);

                    LogCentral.SafeLogInfo("Neuer Paragraph mit ID {0} gespeichert.", paragraph.ID);


                    LogCentral.SafeLogInfo("Gleich wird neue Spalte gespeichert.");

                    var column = new WebParagraphColumn(page.WebProject)
                                        {
                                            ContainerID = container.ID,
                                            ParagraphID = paragraph.ID,
                                            AreaName = pageTemplateAreaInfo.Name,
                                            PageID = page.ID,
                                        };
                    column.Store(storeInformation);

                    LogCentral.SafeLogInfo("Neue Spalte mit ID {0} gespeichert.", column.ID);


                    LogCentral.SafeLogInfo("Gleich wird neuer Artikel gespeichert.");

                    // The article is linked to all three stored items and is stored last.
                    article.ContainerID = container.ID;
                    article.ParagraphID = paragraph.ID;
                    article.ParagraphColumnID = column.ID;
                    article.Store(storeInformation);

                    LogCentral.SafeLogInfo("Neuer Artikel mit ID {0} gespeichert.", article.ID);
                }
            }
        }

        /// <summary>
        /// Looked up by name on each access; the caller stops when this is null.
        /// </summary>
        private WebArticleStyle defaultArticleStyle => this.project.StyleManager.GetArticleStyleByName("Text");


        private bool isInsertionAllowed(
            WebPage page,
            PageTemplateAreaInfo areaInfo,
            WebArticle article)
        {
            var allowed = new System.Collections.Generic.List<string>(
                this.project.PageManager.GetValidArticleStyleNames(page, areaInfo.Name, true));

            // An empty list allows any style; otherwise List.Contains needs an exact,
            // case-sensitive match.
            return allowed.Count <= 0 || allowed.Contains(article.StyleName);
        }
    }
}
