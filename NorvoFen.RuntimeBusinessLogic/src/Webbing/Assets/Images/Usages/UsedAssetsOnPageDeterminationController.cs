/*
 * Collects every asset referenced from the stored text of a page and its whole subtree of child
 * pages. It walks the page, then its containers, paragraphs, paragraph columns and articles,
 * passing each Values entry and each DynamicSettings entry to
 * AssetUsageInTextController.CollectReferedAssets. It appends everything into one shared list and
 * then recurses into the child pages. Nothing is deduplicated, so an asset referenced in two
 * places appears twice. Cancellation is checked at page and container level but not inside the
 * paragraph, column and article loops.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages
{
    /// <summary>
    /// Collects the assets referenced on a page and its child pages.
    /// </summary>
    internal sealed class UsedAssetsOnPageDeterminationController
    {
        /// <summary>
        /// The project is passed to every CollectReferedAssets call so that references found in
        /// text can be resolved to assets of this project.
        /// </summary>
        private WebProject project;

        /// <summary>
        /// Ctor.
        /// </summary>
        public UsedAssetsOnPageDeterminationController(WebProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Get used assets for page
        /// </summary>
        public List<WebAsset> GetUsedAssets(WebPage page, Cancelable cancelable)
        {
            // A single list is filled across the entire recursion and returned once the walk is
            // complete.
            List<WebAsset> result = new List<WebAsset>();

            doCollectImages(result, page, cancelable);

            return result;
        }

        private void doCollectImages(List<WebAsset> result, WebPage page, Cancelable cancelable)
        {
            // A null page adds nothing, so GetUsedAssets(null, …) returns an empty list.
            if (page != null)
            {
                // Values entries are converted with ToString, and a null value is passed on as
                // null; container values below are replaced by an empty string instead.
                foreach (var pair in page.Values)
                {
                    CancelHelper.CheckThrowCancel(cancelable);
                    result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value?.ToString()));
                }

                // A null or empty DynamicSettings collection is skipped. Its values are already
                // strings and are passed through without conversion.
                if (page.DynamicSettings != null && page.DynamicSettings.Count > 0)
                {
                    foreach (var pair in page.DynamicSettings)
                    {
                        CancelHelper.CheckThrowCancel(cancelable);
                        result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value));
                    }
                }

                // Cancellation is checked before each container and before each of its values, so
                // a cancel request takes effect between items rather than midway through one.
                foreach (WebContainer container in page.GetContainers())
                {
                    CancelHelper.CheckThrowCancel(cancelable);

                    foreach (var pair in container.Values)
                    {
                        CancelHelper.CheckThrowCancel(cancelable);
                        string text = pair.Value?.ToString() ?? string.Empty;
                        result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, text));
                    }

                    if (container.DynamicSettings != null && container.DynamicSettings.Count > 0)
                    {
                        foreach (var pair in container.DynamicSettings)
                        {
                            CancelHelper.CheckThrowCancel(cancelable);
                            string text = pair.Value ?? string.Empty;
                            result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, text));
                        }
                    }

                    // When Paragraphs is null, the container contributes only its own values and
                    // settings.
                    WebParagraphCollection paragraphs = container.Paragraphs;
                    if (paragraphs != null)
                    {
                        // From this level down there are no cancellation checks, so a container
                        // with many paragraphs, columns and articles is scanned completely before
                        // the next check.
                        foreach (WebParagraph paragraph in paragraphs)
                        {
                            foreach (var pair in paragraph.Values)
                            {
                                result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value?.ToString()));
                            }

                            if (paragraph.DynamicSettings != null && paragraph.DynamicSettings.Count > 0)
                            {
                                foreach (var pair in paragraph.DynamicSettings)
                                {
                                    result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value));
                                }
                            }

                            WebParagraphColumnCollection columns = paragraph.Columns;
                            if (columns != null)
                            {
                                foreach (WebParagraphColumn paraColumn in columns)
                                {
                                    foreach (var pair in paraColumn.Values)
                                    {
                                        result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value?.ToString()));
                                    }

                                    if (paraColumn.DynamicSettings != null && paraColumn.DynamicSettings.Count > 0)
                                    {
                                        foreach (var pair in paraColumn.DynamicSettings)
                                        {
                                            result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value));
                                        }
                                    }

                                    // Articles are requested with ArticleActiveMode.All, and null
                                    // entries in the result are skipped.
                                    foreach (WebArticle article in paraColumn.GetArticles(ArticleActiveMode.All))
                                    {
                                        if (article != null)
                                        {
                                            foreach (var pair in article.Values)
                                            {
                                                result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value?.ToString()));
                                            }

                                            if (article.DynamicSettings != null && article.DynamicSettings.Count > 0)
                                            {
                                                foreach (var pair in article.DynamicSettings)
                                                {
                                                    result.AddRange(AssetUsageInTextController.CollectReferedAssets(project, pair.Value));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Child pages are visited depth-first in ChildPages order, after all content of
                // the current page. The result therefore lists the parent's assets first, followed
                // by each child subtree in turn, and the recursion depth grows with the depth of
                // the page tree.
                foreach (WebPage childPage in page.ChildPages)
                {
                    CancelHelper.CheckThrowCancel(cancelable);
                    doCollectImages(result, childPage, cancelable);
                }
            }
        }
    }
}
