/*
 * Collects the web assets referenced from the stored values and dynamic settings of a page and
 * everything nested in it: its containers, their paragraphs, the paragraphs' columns and the
 * articles of those columns. It then repeats the same walk for each child page, depth-first. Every
 * text is passed, together with the project, to AssetUsageInTextController.CollectReferedAssets.
 * All hits go into one shared list without removing duplicates, so the result keeps the order in
 * which they were found.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files.Usages
{
    /// <summary>
    /// Kontroller für Bestimmung der verwendeten dynamischen Assets auf einer Seite
    /// </summary>
    internal sealed class UsedAssetsOnPageDeterminationController
    {
        #region Felder

        /// <summary>
        /// Passed unchanged to every CollectReferedAssets call; the result list is created per
        /// call, so this is the only state the controller holds.
        /// </summary>
        private readonly WebProject _project;

        #endregion

        #region Konstruktor

        public UsedAssetsOnPageDeterminationController(WebProject project)
        {
            _project = project;
        }

        #endregion

        #region Öffentliche Methoden

        /// <exception cref="ZpRuntimeBusinessLogicException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentOutOfRangeException" />
        /// <exception cref="NullReferenceException" />
        public List<WebAsset> GetUsedAssets(WebPage page, Cancelable cancelable)
        {
            // A new list is created for each call and doCollectFiles fills it recursively, so an
            // asset used on the page and again on one of its subpages comes back twice.
            var files = new List<WebAsset>();
            doCollectFiles(files, page, cancelable);
            return files;
        }

        #endregion

        #region Private Methoden

        /// <exception cref="ZpRuntimeBusinessLogicException" />
        /// <exception cref="ArgumentException" />
        /// <exception cref="ArgumentOutOfRangeException" />
        /// <exception cref="NullReferenceException" />
        private void doCollectFiles(List<WebAsset> result, WebPage page, Cancelable cancelable)
        {
            // Page values are turned into text with ToString, and a null value passes null to the
            // lookup. The container level below substitutes an empty string instead.
            foreach (KeyValuePair<string, object> kv in page.Values)
            {
                // Cancellation is checked before each page and container value but not inside the
                // paragraph, column and article loops. A container is therefore only interrupted
                // after all its paragraphs have been scanned.
                cancelable.CheckThrowCancel();
                result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value?.ToString()));
            }
            // The null-conditional count skips dynamic settings that are null or empty; the same
            // guard is repeated at every level below.
            if (page.DynamicSettings?.Count > 0)
            {
                foreach (KeyValuePair<string, string> kv in page.DynamicSettings)
                {
                    cancelable.CheckThrowCancel();
                    result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value));
                }
            }
            // Containers are handled before child pages, so a page's own assets appear in the
            // result ahead of those of its subpages.
            foreach (var container in page.GetContainers())
            {
                cancelable.CheckThrowCancel();
                foreach (KeyValuePair<string, object> kv in container.Values)
                {
                    cancelable.CheckThrowCancel();
                    string sval = kv.Value?.ToString() ?? string.Empty;
                    result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, sval));
                }
                if (container.DynamicSettings?.Count > 0)
                {
                    foreach (KeyValuePair<string, string> kv in container.DynamicSettings)
                    {
                        cancelable.CheckThrowCancel();
                        string sval = kv.Value ?? string.Empty;
                        result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, sval));
                    }
                }
                // Null paragraph and column collections are skipped, but the Values collections at
                // each level are read without such a check.
                var paragraphs = container.Paragraphs;
                if (paragraphs != null)
                {
                    foreach (var paragraph in paragraphs)
                    {
                        foreach (KeyValuePair<string, object> kv in paragraph.Values)
                        {
                            result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value?.ToString()));
                        }
                        if (paragraph.DynamicSettings?.Count > 0)
                        {
                            foreach (KeyValuePair<string, string> kv in paragraph.DynamicSettings)
                            {
                                result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value));
                            }
                        }
                        var columns = paragraph.Columns;
                        if (columns != null)
                        {
                            foreach (var column in columns)
                            {
                                foreach (KeyValuePair<string, object> kv in column.Values)
                                {
                                    result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value?.ToString()));
                                }
                                if (column.DynamicSettings?.Count > 0)
                                {
                                    foreach (KeyValuePair<string, string> kv in column.DynamicSettings)
                                    {
                                        result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value));
                                    }
                                }
                                // Articles are requested with ArticleActiveMode.All rather than a
                                // narrower mode.
                                var articles = column.GetArticles(ArticleActiveMode.All);
                                foreach (var article in articles)
                                {
                                    // Null entries in the article list are skipped instead of
                                    // failing on their Values.
                                    if (article is null) continue;
                                    foreach (KeyValuePair<string, object> kv in article.Values)
                                    {
                                        result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value?.ToString()));
                                    }
                                    if (article.DynamicSettings?.Count > 0)
                                    {
                                        foreach (KeyValuePair<string, string> kv in article.DynamicSettings)
                                        {
                                            result.AddRange(AssetUsageInTextController.CollectReferedAssets(_project, kv.Value));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Each child is scanned with the same list and cancelable after the parent's own
            // content, so the recursion goes as deep as the page tree.
            foreach (var child in page.ChildPages)
            {
                cancelable.CheckThrowCancel();
                doCollectFiles(result, child, cancelable);
            }
        }

        #endregion
    }
}
