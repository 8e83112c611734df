/*
 * Provides a paragraph held only in memory, with no database row behind it. Its columns are
 * assigned through the write-only Columns property. GetColumns returns only those columns that
 * have page items in the requested active mode. Its DatabaseID is fixed at -1 and its
 * OrderPosition at 0 to mark it as unsaved.
 */
using System.Collections.Generic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs
{
    /// <summary>
    /// MemoryWebParagraph
    /// </summary>
    public class MemoryWebParagraph : IWebParagraph
    {
        private readonly WebProject _webProject;
        /// <summary>
        /// Stays null until Columns is set; GetColumns then returns an empty array.
        /// </summary>
        private IWebParagraphColumn[] _columns;

        /// <summary>
        /// MemoryWebParagraph
        /// </summary>
        /// <param name="webProject"></param>
        public MemoryWebParagraph(WebProject webProject)
        {
            this._webProject = webProject;
        }

        /// <summary>
        /// Columns
        /// </summary>
        public IWebParagraphColumn[] Columns
        {
            set { this._columns = value; }
        }

        /// <summary>
        /// WebProject
        /// </summary>
        public WebProject WebProject
        {
            get { return this._webProject; }
        }

        /// <summary>
        /// GetColumns
        /// </summary>
        /// <param name="retrieveActiveMode"></param>
        /// <returns></returns>
        public IWebParagraphColumn[] GetColumns(PageItemRetrieveActiveMode retrieveActiveMode)
        {
            var result = new List<IWebParagraphColumn>();

            // A null column array yields an empty result, not an exception.
            if (this._columns != null)
            {
                foreach (var c in this._columns)
                {
                    var wpc = c.GetPageItems(retrieveActiveMode);
                    // A column with no items in the requested mode is left out. Example: with
                    // OnlyActive, a column holding only inactive items is dropped.
                    if (wpc != null && wpc.Count > 0)
                    {
                        result.Add(c);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Both values are fixed because the paragraph never gets a stored position or row ID.
        /// </summary>
        int IWebParagraph.OrderPosition
        {
            get { return 0; }
        }

        int IWebParagraph.DatabaseID
        {
            get { return -1; }
        }
    }
}
