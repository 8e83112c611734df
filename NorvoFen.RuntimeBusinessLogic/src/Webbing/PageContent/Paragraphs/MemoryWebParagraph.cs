/*
 * An in-memory paragraph that has no stored row. Its columns come in through a write-only setter.
 * Reads filter them down to the columns that hold articles for the requested active mode. Through
 * the interface, the order position and database ID return fixed values, 0 and -1, in place of
 * stored data.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    public class MemoryWebParagraph : IWebParagraph
    {
        IWebParagraphColumn[] _columns;

        public MemoryWebParagraph(Projects.WebProject webProject)
        {
            this.WebProject = webProject;
        }

        public IWebParagraphColumn[] Columns
        {
            set
            {
                this._columns = value;
            }
        }

        public NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject WebProject { get; }

        /// <summary>
        /// Builds a new array on each call. A column is dropped when GetArticles gives null or an
        /// empty list, and when no columns were set the result is an empty array rather than null.
        /// </summary>
        public IWebParagraphColumn[] GetColumns(ArticleActiveMode activeMode)
        {
            var allColumns = new List<IWebParagraphColumn>();
            if (this._columns != null)
            {
                foreach (var column in this._columns)
                {
                    var articles = column.GetArticles(activeMode);
                    if ((articles != null) && (articles.Count > 0))
                    {
                        allColumns.Add(column);
                    }
                }
            }
            return allColumns.ToArray();
        }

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
