/*
 * Splits the articles of one column into those before and after a given article, and renumbers a
 * sequence of columns to consecutive positions. Neither method keeps state of its own; both read
 * and write through the column and article objects they are given.
 */
using System;
using System.Collections.Generic;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    /// <summary>
    /// WebArticleParagraphColumnHelper
    /// </summary>
    public static class WebArticleParagraphColumnHelper
    {
        /// <summary>
        /// Ermittelt zwei Artikel-Listen vor und nach dem aktuellen Artikel innerhalb der Artikel-Spalte.
        /// </summary>
        /// <param name="currentArticle">Aktueller Artikel.</param>
        /// <param name="articlesBefore">Artikel-Liste in dieser Artikel-Spalte vor dem aktuellen Artikel.</param>
        /// <param name="articlesAfter">Artikel-Liste in dieser Artikel-Spalte nach dem aktuellen Artikel.</param>
        public static void GetArticlesBeforeAndAfterInColumn(WebArticle currentArticle, ref List<WebArticle> articlesBefore, ref List<WebArticle> articlesAfter)
        {
            // The caller must pass non-null lists, because results are appended to them and never
            // created here; entries already in the lists stay.
            if (currentArticle == null)
            {
                throw new ArgumentNullException(nameof(currentArticle));
            }

            // Both active and inactive articles are included, and the column's list order decides
            // the order of both results.
            List<WebArticle> articlesInColumn = currentArticle.ParagraphColumn.GetArticles(ArticleActiveMode.All);

            // Articles go to articlesBefore until the current one is met. For a column A, B, C
            // with current B, the result is [A] and [C]. If no ID matches, every article ends up
            // in articlesBefore.
            bool before = true;
            foreach (WebArticle article in articlesInColumn)
            {
                if (article.ID != currentArticle.ID)
                {
                    if (before)
                    {
                        articlesBefore.Add(article);
                    }
                    else
                    {
                        articlesAfter.Add(article);
                    }
                }
                else
                {
                    // Matching is by ID, so the current article itself is left out of both lists.
                    before = false;
                }
            }
        }

        /// <summary>
        /// Sichert die Reihenfolge der neuen Spalten.
        /// </summary>
        /// <param name="paragraphColumns">Neue Artikel-Spalten.</param>
        public static void EnsureParagraphColumnsOrderPositionForNewParagraphColumns(IEnumerable<WebParagraphColumn> paragraphColumns)
        {
            // Positions are handed out in enumeration order starting at 0, so the sequence must
            // already be in the wanted order.
            int position = 0;
            paragraphColumns.ForEach(x =>
                                     {
                                         // Only changed columns are written. Positions 0, 2, 5
                                         // become 0, 1, 2 and trigger two stores.
                                         if (x.OrderPosition != position)
                                         {
                                             x.OrderPosition = position;
                                             // The store runs synchronously, so each position is
                                             // written before the next column is handled.
                                             x.StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode = AsynchronousMode.Synchronous });
                                         }

                                         position++;
                                     });
        }
    }
}
