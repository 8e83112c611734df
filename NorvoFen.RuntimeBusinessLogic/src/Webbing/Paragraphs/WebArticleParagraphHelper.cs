/*
 * Helpers for article and paragraph ordering. One splits a column's articles around a given
 * article. The others renumber a sequence of paragraphs to 0, 1, 2, … and write only those whose
 * position changed.
 */
using System;
using System.Collections.Generic;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

public static class WebArticleParagraphHelper {

    /// <summary>
    /// Articles are matched by ID, and the current article itself goes into neither list. Items are
    /// appended to the caller's lists, which must be non-null and are not cleared. Example: IDs [4,
    /// 7, 9] with current 7 give before [4] and after [9]. If no ID matches, every article lands in
    /// before.
    /// </summary>
    public static void GetArticlesBeforeAndAfterInColumn(WebArticle currentArticle, 
        ref List<WebArticle> articlesBefore, ref List<WebArticle> articlesAfter) {
        if (currentArticle == null) {
            throw new ArgumentNullException("currentArticle");
        }
        var arts = currentArticle.ParagraphColumn.GetArticles(ArticleActiveMode.All);
        bool inBefore = true;
        foreach (var art in arts) {
            if (art.ID != currentArticle.ID) {
                if (inBefore) {
                    articlesBefore.Add(art);
                } else {
                    articlesAfter.Add(art);
                }
            } else {
                inBefore = false;
            }
        }
    }

    /// <summary>
    /// Example: stored positions [0, 2, 5] become [0, 1, 2], and only the second and third are
    /// written. The new paragraph, found by ID, gets a full Store instead of StoreOrderPosition. It
    /// is stored exactly once: inside the loop when its position changed, otherwise afterwards.
    /// </summary>
    public static void EnsureParagraphsOrderPositionForNewParagraph(WebParagraphCollection paragraphs, WebParagraph newParagraph) {
        bool selfStored = false;
        int position = 0;
        paragraphs.ForEach(x => {
            if (x.OrderPosition != position) {
                x.OrderPosition = position;
                if (x.ID == newParagraph.ID) {
                    selfStored = true;
                    newParagraph.Store();
                } else {
                    x.StoreOrderPosition(null, AsynchronousMode.Synchronous, null);
                }
            }
            position++;
        });
        if (!selfStored) {
            newParagraph.Store();
        }
    }

    public static void EnsureParagraphsOrderPositionForNewParagraphs(IEnumerable<WebParagraph> paragraphs, IEnumerable<WebParagraph> newParagraphs) {
        int position = 0;
        // Renumbers in enumeration order and writes only the position field of paragraphs whose
        // value differs.
        paragraphs.ForEach(x => {
            if (x.OrderPosition != position) {
                x.OrderPosition = position;
                x.StoreOrderPosition(null, AsynchronousMode.Synchronous, null);
            }
            position++;
        });
    }
}
