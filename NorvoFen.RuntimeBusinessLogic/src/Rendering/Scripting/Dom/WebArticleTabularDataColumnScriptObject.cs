/*
 * Exposes a column model's name, type and HTML attribute string to scripts by reading them
 * straight from the model, with no conversion or dispatch. The article and field name passed to
 * the constructor are not stored.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataColumnScriptObject : BaseScriptObject
{
    private readonly TabularDataColumnModel _associatedObject;

    internal WebArticleTabularDataColumnScriptObject(RenderingContext renderingContext, WebArticle article, string fieldName, TabularDataColumnModel associatedObject)
        : base(renderingContext)
    {
        _associatedObject = associatedObject;
    }


    public string name
    {
        get
        {
            return _associatedObject.Name;
        }
    }

    public string type
    {
        get
        {
            return _associatedObject.Type;
        }
    }

    public string htmlAttributes
    {
        get
        {
            return _associatedObject.HtmlAttributes;
        }
    }
}
