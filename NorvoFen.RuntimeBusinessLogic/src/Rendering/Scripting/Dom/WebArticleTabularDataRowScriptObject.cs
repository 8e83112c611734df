/*
 * Exposes a single table row to scripts: its even/odd parity for styling, and its cells, which are
 * looked up from the article's values by field name and row index.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataRowScriptObject : BaseScriptObject
{
    private readonly WebArticle _article;
    private readonly string _fieldName;
    private readonly TabularDataRowModel _associatedObject;

    internal WebArticleTabularDataRowScriptObject(RenderingContext renderingContext, WebArticle article, string fieldName, TabularDataRowModel associatedObject)
        : base(renderingContext)
    {
        _article = article;
        _fieldName = fieldName;
        _associatedObject = associatedObject;
    }


   
    /// <summary>
    /// Parity is counted from 1 while Index starts at 0, so Index 0 gives (0+1)%2 = 1, which makes
    /// even false and odd true.
    /// </summary>
    public bool even
    {
        get
        {
            return (_associatedObject.Index +1) % 2 == 0;
        }
    }

    public bool odd
    {
        get
        {
            return (_associatedObject.Index + 1) % 2 != 0;
        }
    }

    /// <summary>
    /// Each access asks TabularDataController for this row's cells again and builds a new
    /// collection; nothing is cached.
    /// </summary>
    public WebArticleTabularDataCellCollectionScriptObject cells
    {
        get
        {
            return new WebArticleTabularDataCellCollectionScriptObject(RenderingContext, _article, _fieldName, TabularDataController.GetTabularDataCells(_article.Values, _fieldName, _associatedObject.Index).ToList());
        }
    }

}
