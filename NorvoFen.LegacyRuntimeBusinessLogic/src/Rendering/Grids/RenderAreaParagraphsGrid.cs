/*
 * Builds the grid for one render area from paragraphs: preparation wraps each paragraph of the
 * area in its own grid entry, and formatting expands one entry into paragraph markup. For each
 * paragraph it writes the start template, then for every column the column start template, that
 * column's page items formatted one at a time, and the column end template, and finally the
 * paragraph end template. Templates take values through #data(key) placeholders. Whether inactive
 * columns and page items are included depends on the output flavor and, in preview, on a
 * project-wide attribute.
 */
using System;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
   public class RenderAreaParagraphsGrid: RenderAreaGrid
    {
        public RenderAreaParagraphsGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, 
            RenderingContext context, 
            IRenderingInputOutputContexts inputOutputContexts)
            : base(host, dispatcher, context, inputOutputContexts)
        {
        }

        protected override void PrepareRendering()
        {
            base.PrepareRendering();

            IWebParagraph[] paragraphsForArea = InputOutputContexts.GetParagraphsForArea(Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebPage, PageItemID, AreaName);

            if (paragraphsForArea != null)
            {

                // Wraps each paragraph in its own grid entry, keeping the area's paragraph order,
                // and the entries are then appended to Items.
                var itemsToProcess = from p in paragraphsForArea
                                     select prepareOneParagraphRendering(p)
                                         into item
                                         where item != null
                                         select item;

                foreach (RenderGridItemValues item in itemsToProcess)
                {
                    Items.Add(item);
                }
            }
        }

        private static RenderGridItemValues prepareOneParagraphRendering(IWebParagraph paragraph)
        {
            var retval = new RenderGridItemValues();

            retval.Paragraph = paragraph; 

            return retval;
        }




        /// <summary>
        /// The output flavor always yields OnlyActive, preview yields ActiveAndInactive only when
        /// the project's preview_show_inactive_articles attribute converts to true, and any other
        /// flavor throws ArgumentOutOfRangeException.
        /// </summary>
        internal static PageItemRetrieveActiveMode CalculateActiveMode(OutputFlavor currentlyRenderedOutputFlavor, WebProject webProject)
        {
            switch (currentlyRenderedOutputFlavor)
            {
                case OutputFlavor.PreviewFlavor:
                    return getActiveModeForPreview(webProject);

                case OutputFlavor.OutputFlavor:
                    return PageItemRetrieveActiveMode.OnlyActive;

                default:
                    throw new ArgumentOutOfRangeException("currentlyRenderedOutputFlavor");
            }
        }

        private static PageItemRetrieveActiveMode getActiveModeForPreview(WebProject webProject)
        {
            if (isAttributeTrue("preview_show_inactive_articles", webProject))
            {
                return PageItemRetrieveActiveMode.ActiveAndInactive;
            }
            else
            {
                return PageItemRetrieveActiveMode.OnlyActive;
            }
        }

        private static bool isAttributeTrue(string name, WebProject webProject)
        {
            return (Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(webProject.AttributeManager.GetGlobalAttribute(name)));
        }




        protected override string FormatGridItem()
        {
            string retval = string.Empty;

            if (CurrentGridItem != null && CurrentGridItem.Paragraph != null)
            {
                IWebParagraphColumn[] columns = CurrentGridItem.Paragraph.GetColumns(CalculateActiveMode(Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebProject));

                // With no columns, nothing is written for this paragraph, not even its start and
                // end templates.
                if (columns != null && columns.Length > 0)
                {
                    var replaceInfo = new StringStringDictionary();

                    // The invariant culture is used so the placeholder text does not vary with the
                    // thread's culture.
                    replaceInfo["paragraph-column-count"] = columns.Length.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    replaceInfo["paragraph-id"] = CurrentGridItem.Paragraph.DatabaseID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    replaceInfo["paragraph-orderposition"] = CurrentGridItem.Paragraph.OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    retval += replacePlaceholdersQuick(GridTemplate.ParagraphStartCode, replaceInfo);

                    // This is the zero-based position within the columns actually returned, unlike
                    // column-orderposition, which comes from the column itself.
                    int colIndex = 0;

                    foreach (IWebParagraphColumn column in columns)
                    {
                        replaceInfo["column-id"] = column.DatabaseID.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        replaceInfo["column-orderposition"] = column.OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        replaceInfo["column-index"] = colIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);

                        retval += replacePlaceholdersQuick(GridTemplate.ParagraphColumnStartCode, replaceInfo);

                        // The active mode is recomputed for each column from the same flavor and
                        // project used for the column list.
                        WebPageItemCollection pageItems = column.GetPageItems(CalculateActiveMode(Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor, WebProject));

                        foreach (WebPageItem pageItem in pageItems)
                        {
                            RenderGridItemValues item = PrepareOnePageItemRendering(pageItem);

                            if (item != null)
                            {
                                // FormatCurrentPageItemGridItem takes no argument, so each page
                                // item is made CurrentGridItem for the call, and the finally block
                                // restores the paragraph entry so later columns and the end
                                // templates still see it even if formatting throws.
                                RenderGridItemValues oldCurrentGridItem = CurrentGridItem;

                                CurrentGridItem = item;

                                try
                                {
                                    retval += FormatCurrentPageItemGridItem();
                                }
                                finally
                                {
                                    CurrentGridItem = oldCurrentGridItem;
                                }
                            }
                        }

                        // The column keys stay in replaceInfo after the loop, so the paragraph end
                        // template sees the last column's id, order position and index.
                        retval += replacePlaceholdersQuick(GridTemplate.ParagraphColumnEndCode, replaceInfo);

                        colIndex++;
                    }

                    retval += replacePlaceholdersQuick(GridTemplate.ParagraphEndCode, replaceInfo);
                }
            }

            return retval;
        }

        /// <summary>
        /// Replaces each #data(key) with its value, one key at a time; for example, with
        /// paragraph-id 42, "&lt;div id='p#data(paragraph-id)'&gt;" becomes "&lt;div id='p42'&gt;".
        /// Null or empty text, or text without "#data(", is returned unchanged without scanning the
        /// keys.
        /// </summary>
        private static string replacePlaceholdersQuick(string text, StringStringDictionary replaceInfo)
        {
            if (!string.IsNullOrEmpty(text) && text.Contains("#data("))
            {
                text = replaceInfo.Keys.Cast<string>().Aggregate(text, (current, key) => current.Replace(string.Format("#data({0})", key), replaceInfo[key]));
            }
            return text;
        }
    }
}
