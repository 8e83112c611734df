/*
 * Renumbers paragraph order positions into a contiguous 0-based sequence that follows collection
 * order, and finds a paragraph together with the ones after it in its container. Only paragraphs
 * whose position differs are written, through StoreOrderPosition in separate-thread asynchronous
 * mode. The exception is the new paragraph in the single-paragraph method, which is always fully
 * stored exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    public static class WebArticleParagraphHelper
    {
        public static void EnsureParagraphsOrderPositionForNewParagraph(WebParagraphCollection paragraphs, WebParagraph newParagraph)
        {
            bool selfStored = false;
            var position = 0;
            paragraphs.ForEach(delegate (WebParagraph x)
            {
                // Example: positions 0, 2, 2 become 0, 1, 2, and only the second and third
                // paragraphs are written.
                if (x.OrderPosition != position)
                {
                    x.OrderPosition = position;
                    // The new paragraph gets a full Store rather than a position-only store.
                    // selfStored keeps the fallback below from storing it a second time.
                    if (x.ID == newParagraph.ID)
                    {
                        selfStored = true;
                        newParagraph.Store();
                    }
                    else
                    {
                        x.StoreOrderPosition(new OrderPositionStoreInformation
                        {
                            AsynchronousMode = AsynchronousMode.SeparateThreads
                        });
                    }
                }
                ++position;
            });
            if (!selfStored)
            {
                newParagraph.Store();
            }
        }

        /// <summary>
        /// Unlike the single-paragraph version, no full Store is made: every changed paragraph in
        /// the sequence is stored by position only.
        /// </summary>
        public static void EnsureParagraphsOrderPositionForNewParagraphs(IEnumerable<WebParagraph> paragraphs, IEnumerable<WebParagraph> newParagraphs)
        {
            int position = 0;
            paragraphs.ForEach(delegate (WebParagraph x)
            {
                if (x.OrderPosition != position)
                {
                    x.OrderPosition = position;
                    x.StoreOrderPosition(new OrderPositionStoreInformation
                    {
                        AsynchronousMode = AsynchronousMode.SeparateThreads
                    });
                }
                ++position;
            });
        }

        /// <summary>
        /// Skips the container's paragraphs up to the one with a matching ID, then returns it along
        /// with all that follow. If no ID matches, the result is empty.
        /// </summary>
        public static WebParagraphCollection GetFollowingSiblingsPlusMe(this WebParagraph paragraph)
        {
            return new WebParagraphCollection(paragraph.Container.Paragraphs.SkipWhile(p => p.ID != paragraph.ID));
        }
    }
}
