/*
 * Exposes the table stored in one field of an article to scripts. The table-level HTML attributes
 * and the show-head flag are read from a TabularDataModel that is fetched on first use and kept
 * for the lifetime of this object. Rows and columns are not taken from that cached model. Each
 * access to rows or columns asks TabularDataController for them from the article's values and
 * wraps them in a new collection object, so repeated access repeats the lookup.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataScriptObject : BaseScriptObject
{
    private readonly WebArticle _associatedObject;
    private readonly string _fieldName;
    /// <summary>
    /// Null until checkGet first runs; after that it holds the model so that later property reads
    /// reuse it.
    /// </summary>
    private TabularDataModel _tabularData;

    internal WebArticleTabularDataScriptObject(RenderingContext renderingContext, WebArticle associatedObject, string fieldName)
        : base(renderingContext)
    {
        _associatedObject = associatedObject;
        _fieldName = fieldName;
    }


    /// <summary>
    /// Lazy fetch. If GetTabularData returns null, the field stays null and the next call fetches
    /// again.
    /// </summary>
    private TabularDataModel checkGet()
    {
        return _tabularData ?? (_tabularData = TabularDataController.GetTabularData(_associatedObject.Values, _fieldName));
    }

    public string htmlAttributesTable
    {
        get
        {
            return checkGet().HtmlAttributesTable;
        }
    }

    public string htmlAttributesHeadRow
    {
        get
        {
            return checkGet().HtmlAttributesHeadRow;
        }
    }

    public string htmlAttributesHeadCells
    {
        get
        {
            return checkGet().HtmlAttributesHeadCells;
        }
    }

    public string htmlAttributesEvenRows
    {
        get
        {
            return checkGet().HtmlAttributesEvenRows;
        }
    }

    public string htmlAttributesOddRows
    {
        get
        {
            return checkGet().HtmlAttributesOddRows;
        }
    }


    public string htmlAttributesCells
    {
        get
        {
            return checkGet().HtmlAttributesCells;
        }
    }


    public bool showTableHead
    {
        get
        {
            return checkGet().ShowTableHead;
        }
    }


    /// <summary>
    /// Each row receives the article and field name so it can look up its own cells by index.
    /// </summary>
    public WebArticleTabularDataRowCollectionScriptObject rows
    {
        get
        {
            return new WebArticleTabularDataRowCollectionScriptObject(RenderingContext, _associatedObject, _fieldName, TabularDataController.GetTabularDataRows(_associatedObject.Values, _fieldName).ToList());
        }
    }

    public WebArticleTabularDataColumnCollectionScriptObject columns
    {
        get
        {
            return new WebArticleTabularDataColumnCollectionScriptObject(RenderingContext, _associatedObject, _fieldName, TabularDataController.GetTabularDataColumns(_associatedObject.Values, _fieldName).ToList());
        }
    }
}
