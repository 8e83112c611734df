/*
 * Base class for script objects that wrap a web asset. It gives scripts the asset's name and a
 * rendered description, and gives derived classes a shared dispatch helper.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public abstract class WebAssetScriptObject : BaseScriptObject
{
    private WebAsset _associatedObject;

    protected WebAssetScriptObject(RenderingContext renderingContext, WebAsset associatedObject)
        : base(renderingContext)
    {
        _associatedObject = associatedObject;
    }

    public string name
    {
        get
        {
            return _associatedObject.Name ?? string.Empty;
        }
    }

    /// <summary>
    /// The dynamic description for the page's project folder is dispatched first. Layout-editing
    /// placeholders are then removed, with the flag true when the layout editor is not active, and
    /// inline-editing placeholders after that. A null result becomes an empty string. Because
    /// removal runs on the dispatched output, placeholders produced by the dispatched code are
    /// stripped as well.
    /// </summary>
    public string description
    {
        get
        {
            return PreviewManager.RemoveInlineEditingPlaceholders(LayoutPreviewManager.RemoveLayoutEditingPlaceholders(
                !RenderingContext.Shared.RenderingCentral.IsLayoutEditor, doDispatch(_associatedObject.GetDynamicDescription(RenderingContext.Page.ProjectFolder)))) ?? string.Empty;
        }
    }

    /// <summary>
    /// Returns the text unchanged unless it contains dispatchable code; in that case it is
    /// processed in a child rendering context.
    /// </summary>
    protected string doDispatch(string textToProcess)
    {
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
        {
            return textToProcess;
        }
        var dispatcher = new RenderingDispatcher(RenderingContext.CloneAsChild());
        return dispatcher.Process(textToProcess);
    }
}
