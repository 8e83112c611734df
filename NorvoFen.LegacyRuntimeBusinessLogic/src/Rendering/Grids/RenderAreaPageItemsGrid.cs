/*
 * Builds the grid for one render area from its page items: after the base preparation, it fetches
 * the area's page items for the output flavor being rendered, turns each into grid values and
 * queues them in Items, and each queued entry is later formatted as a single page item.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
   public class RenderAreaPageItemsGrid: RenderAreaGrid
    {
        public RenderAreaPageItemsGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts): base(host, dispatcher, context,inputOutputContexts)
        {
        }

        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            // A null collection leaves Items as the base preparation left it.
            WebPageItemCollection pageItemsForArea = InputOutputContexts.GetPageItemsForArea(Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebPage, PageItemID, AreaName);

            if (pageItemsForArea != null)
            {

                foreach (WebPageItem item in pageItemsForArea)
                {
                    RenderGridItemValues values = PrepareOnePageItemRendering(item);

                    // Items that the per-item preparation rejects are skipped.
                    if (values != null)
                    {
                        Items.Add(values);
                    }
                }
            }
        }


        protected override string FormatGridItem()
        {
            return FormatCurrentPageItemGridItem();
        }
    }
}
