/*
 * Helpers for the articles and the column order inside a paragraph column. One helper splits a
 * column's articles around a given article, following the order in which the column returns them.
 * The other renumbers a list of columns to consecutive positions from zero and saves only the
 * columns whose position changed.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using ZetaAsync;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Common
{
    public static class WebArticleParagraphColumnHelper
    {
        /// <summary>
        /// Adds the other articles of the current article's column to the caller's lists. Articles
        /// that come before the first article with the current ID go to articlesBefore, and every
        /// later one goes to articlesAfter. Articles that match the current ID are never added. If
        /// no article matches, all of them land in articlesBefore. If the article has no column,
        /// both lists stay as passed. The method only appends, so both lists must already exist.
        /// </summary>
        public static void GetArticlesBeforeAndAfterInColumn([NotNull] WebArticle currentArticle,
            [CanBeNull] [ItemNotNull] ref List<WebArticle> articlesBefore, [CanBeNull] [ItemNotNull] ref List<WebArticle> articlesAfter)
        {
            if (currentArticle == null) throw new ArgumentNullException(nameof(currentArticle));
            var articles = currentArticle.ParagraphColumn?.GetArticles(ArticleActiveMode.All);
            var beforeState = true;
            if (articles != null)
            {
                foreach (var t in articles)
                {
                    if (t.ID != currentArticle.ID)
                    {
                        if (beforeState)
                        {
                            articlesBefore.Add(t);
                        }
                        else
                        {
                            articlesAfter.Add(t);
                        }
                    }
                    else
                    {
                        beforeState = false;
                    }
                }
            }
        }

        /// <summary>
        /// Renumbers columns in list order to 0, 1, 2 and so on. For positions 0, 2 and 5, the
        /// first column is left alone and the second and third are saved as 1 and 2. A null list or
        /// a list with one column returns untouched, so a lone column keeps whatever position it
        /// has.
        /// </summary>
        public static void EnsureParagraphColumnsOrderPositionForNewParagraphColumns(
            IList<WebParagraphColumn> paragraphColumns)
        {
            if (paragraphColumns == null || paragraphColumns.Count <= 1)
            {
                return;
            }
            // Create valid order position
            int position = 0;
            paragraphColumns.ForEach(x =>
            {
                if (x.OrderPosition != position)
                {
                    x.OrderPosition = position;
                    // Each change is stored synchronously, so every update is finished by the time
                    // the method returns.
                    x.StoreOrderPosition(new OrderPositionStoreInformation
                    {
                        AsynchronousMode = ZetaAsync.AsynchronousMode.Synchronous
                    });
                }

                position++;
            });
        }
    }
}
