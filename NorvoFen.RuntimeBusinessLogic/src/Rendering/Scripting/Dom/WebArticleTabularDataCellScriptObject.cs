/*
 * Gives scripts access to a single cell's stored value in three forms: converted through
 * WebArticleScriptObjectTypeHelper, expanded by running dispatchable code in a child rendering
 * context, or raw.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebArticleTabularDataCellScriptObject : BaseScriptObject
{
    private readonly TabularDataCellModel _associatedObject;

    internal WebArticleTabularDataCellScriptObject(RenderingContext renderingContext, TabularDataCellModel associatedObject)
        : base(renderingContext)
    {
        _associatedObject = associatedObject;
    }

    /// <summary>
    /// The fallback is returned exactly as given; only a stored value goes through type conversion.
    /// </summary>
    public object value(object fallBack = null)
    {
        if (_associatedObject.Value != null)
        {
            return WebArticleScriptObjectTypeHelper.GetAsRealType(_associatedObject.Value);
        }

        return fallBack;
    }

    /// <summary>
    /// The as cast turns a non-string value or fallback into null before dispatch, so only text can
    /// be expanded.
    /// </summary>
    public object valueExpanded(object fallBack = null)
    {
        var toUse = _associatedObject.Value ?? fallBack;

        return WebArticleScriptObjectTypeHelper.GetAsRealType(doDispatch(toUse as string));

    }

    public object valueRaw(object fallBack = null)
    {
        return _associatedObject.Value ?? fallBack;
    }

    /// <summary>
    /// A child dispatcher is created only when the text contains dispatchable code; otherwise the
    /// text is returned unchanged.
    /// </summary>
    private string doDispatch(string textToProcess)
    {
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
        {
            return textToProcess;
        }
        var dispatcher = new RenderingDispatcher(RenderingContext.CloneAsChild());
        return dispatcher.Process(textToProcess);
    }
}
