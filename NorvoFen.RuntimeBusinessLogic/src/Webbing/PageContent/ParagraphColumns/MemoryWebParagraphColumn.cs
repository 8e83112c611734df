/*
 * Holds a paragraph column in memory, as a plain list of articles tied to a project, instead of
 * reading rows from the database. Through the IWebParagraphColumn interface it reports fixed
 * placeholder values for its database ID and order position. GetArticles filters the in-memory
 * list by active state.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns
{
    public class MemoryWebParagraphColumn : IWebParagraphColumn
    {
        public MemoryWebParagraphColumn(WebProject webProject)
        {
            WebProject = webProject;
            Articles = new List<WebArticle>();
        }

        public WebProject WebProject { get; }

        internal List<WebArticle> Articles { get; }

        /// <summary>
        /// A column held in memory has no stored row, so it reports -1 here rather than any valid
        /// ID.
        /// </summary>
        int IWebParagraphColumn.DatabaseID { get { return -1; } }

        /// <summary>
        /// A fixed 0, since an in-memory column has no stored ordering.
        /// </summary>
        int IWebParagraphColumn.OrderPosition { get { return 0; } }

        public IWebParagraph Paragraph { get; internal set; }

        /// <summary>
        /// Builds a new list on each call, so callers can add to or remove from the result without
        /// changing Articles, though the article objects themselves are shared. The mode is checked
        /// inside the loop, so an unknown mode throws only when at least one article exists; with
        /// an empty list it returns an empty result.
        /// </summary>
        public List<WebArticle> GetArticles(ArticleActiveMode activeMode)
        {
            List<WebArticle> result = new List<WebArticle>();
            foreach (WebArticle article in Articles)
            {
                switch (activeMode)
                {
                    case ArticleActiveMode.All:
                        result.Add(article);
                        break;
                    case ArticleActiveMode.Active:
                        if (article.IsActive)
                            result.Add(article);
                        break;
                    case ArticleActiveMode.Inactive:
                        if (!article.IsActive)
                            result.Add(article);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("activeMode");
                }
            }
            return result;
        }
    }
}
