/*
 * Renumbers paragraph OrderPosition values from 0 in collection order, storing only changed
 * positions, and lists a paragraph together with its later siblings in its container.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using ZetaAsync;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common
{
    public static class WebArticleParagraphHelper
    {
        /// <summary>
        /// The new paragraph is matched by ID. If its position changes in the loop it gets a full
        /// Store. Otherwise it is stored once after the loop, as also happens when the collection
        /// is null or doesn't contain it.
        /// </summary>
        public static void EnsureParagraphsOrderPositionForNewParagraph(StoreInformation storeInformation, WebParagraphCollection paragraphs, WebParagraph newParagraph)
        {
            var selfStored = false;
            var position = 0;
            paragraphs?.ForEach(x =>
            {
                if(x.OrderPosition!=position)
                {
                    x.OrderPosition=position;
                    if(x.ID==newParagraph?.ID) 
                    {
                        selfStored=true;
                        newParagraph.Store(storeInformation);
                    }
                    else
                    {
                        x.StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode=AsynchronousMode.NoAsnyc, StoreInformation=storeInformation });
                    }

                }
                position++;
            });
            if (!selfStored) newParagraph?.Store(storeInformation);
        }

        public static void EnsureParagraphsOrderPositionForNewParagraphs(StoreInformation storeInformation, IList<WebParagraph> paragraphs)
        {
            // Null or one-item lists are left alone, so a lone paragraph keeps even a non-zero
            // position. Example: positions 0, 2, 5 become 0, 1, 2, with two stores.
            if(paragraphs==null||paragraphs.Count<=1) return;
            var position = 0;
            paragraphs.ForEach(x =>
            {
                if(x.OrderPosition!=position)
                {
                    x.OrderPosition=position;
                    x.StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode=AsynchronousMode.NoAsnyc, StoreInformation=storeInformation });
                }
                position++;
            });
        }

        /// <summary>
        /// Skips the container's paragraphs up to the one with this ID and returns it and all after
        /// it; if no paragraph has that ID, the result is empty.
        /// </summary>
        public static WebParagraphCollection GetFollowingSiblingsPlusMe(this WebParagraph paragraph)
            => new(paragraph.Container?.Paragraphs.SkipWhile(p => p.ID!=paragraph.ID));
    }
}
