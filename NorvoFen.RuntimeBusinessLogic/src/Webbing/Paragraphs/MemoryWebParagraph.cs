/*
 * In-memory paragraph and column pair that satisfy the paragraph interfaces without a database
 * row, so both report DatabaseID -1 and OrderPosition 0. Articles go into a column's internal
 * Articles list, columns reach the paragraph through the write-only Columns setter, and GetColumns
 * asks each column for its articles in the requested mode, keeping only columns that return at
 * least one.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs;

public class MemoryWebParagraph : IWebParagraph {

    public MemoryWebParagraph(WebProject webProject) {
        _webProject = webProject;
    }

    private readonly WebProject _webProject;

    private IWebParagraphColumn[] _columns;
    public IWebParagraphColumn[] Columns {
        set {
            _columns = value;
        }
    }

    #region IWebParagraph Members

    public WebProject WebProject {
        get { return _webProject; }
    }

    /// <summary>
    /// Returns an empty array when Columns was never set. Example: with one column holding only an
    /// inactive article and another holding an active one, Active mode returns just the second
    /// column.
    /// </summary>
    public IWebParagraphColumn[] GetColumns(ArticleActiveMode activeMode) {
        var retCols = new List<IWebParagraphColumn>();
        if (_columns != null) {
            foreach (var col in _columns) {
                var arts = col.GetArticles(activeMode);
                if (arts != null && arts.Count > 0) {
                    retCols.Add(col);
                }
            }
        }
        return retCols.ToArray();
    }

    int IWebParagraph.OrderPosition {
        get { return 0; }
    }

    int IWebParagraph.DatabaseID {
        get { return -1; }
    }
    #endregion
}

public class MemoryWebParagraphColumn : IWebParagraphColumn {

    public MemoryWebParagraphColumn(WebProject webProject) {
        _webProject = webProject;
        Articles = new List<WebArticle>();
    }

    private readonly WebProject _webProject;

    #region IWebParagraphColumn Members

    public WebProject WebProject {
        get { return _webProject; }
    }

    /// <summary>
    /// Created in the constructor, so it is never null.
    /// </summary>
    internal List<WebArticle> Articles { get; private set; }

    int IWebParagraphColumn.DatabaseID {
        get { return -1; }
    }

    int IWebParagraphColumn.OrderPosition {
        get { return 0; }
    }

    /// <summary>
    /// The constructor does not set this, so it stays null until internal code assigns it.
    /// </summary>
    public IWebParagraph Paragraph { get; internal set; }

    /// <summary>
    /// The switch sits inside the loop, so an undefined mode throws only when the column has at
    /// least one article; an empty column returns an empty list for any mode.
    /// </summary>
    public List<WebArticle> GetArticles(ArticleActiveMode activeMode) {
        var ret = new List<WebArticle>();
        foreach (var art in Articles) {
            switch (activeMode) {
                case ArticleActiveMode.All:
                    ret.Add(art);
                    break;
                case ArticleActiveMode.Active:
                    if (art.IsActive) {
                        ret.Add(art);
                    }
                    break;
                case ArticleActiveMode.Inactive:
                    if (!art.IsActive) {
                        ret.Add(art);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("activeMode");
            }
        }
        return ret;
    }

    #endregion
}
