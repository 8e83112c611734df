/*
 * Renders one container on its own by running a partial template script for it on the container's
 * page. Render dispatches that script with a fresh RenderingContext backed by a dummy rendering
 * central and captures the head elements queued during the render. It then expands layout and
 * inline editing placeholders in the text and dispatches each queued head element into a separate
 * string. The text overload of doDispatch renders one piece; the queue overload renders and clears
 * a whole queue.
 */
using MoreLinq.Extensions;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using System.Text;
// ReSharper disable MemberInitializerValueIgnored

using DispatchText_t = System.String;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleContainer;

internal sealed class SingleContainerRenderer
{
    private WebContainer container;
    private OutputFlavor outputFlavor;

    private readonly IRenderingCentral _central;
    private readonly bool _removeInlineEditingPlaceholders;

    public SingleContainerRenderer(WebContainer container, OutputFlavor outputFlavor = OutputFlavor.Preview)
    {
        this.container = container;
        this.outputFlavor = outputFlavor;
        _central = new MySimplySingleContainerDummyRenderingCentral(this.container.WebProject, this.outputFlavor);

        // Placeholders are removed only for flavors that carry Output; the default Preview keeps
        // them.
        _removeInlineEditingPlaceholders = this.outputFlavor.HasFlag(OutputFlavor.Output);
    }

    public SingleContainerRenderResult Render()
    {
        // Doubled braces become literal braces: for container ID 7 the script reads <$=
        // system.partial("container.html", { "containerId": 7 }) $>.
        var rc = $"<$= system.partial(\"container.html\", {{ \"containerId\": {container.ID} }}) $>";

        HeadElementsToAddToFinishedPage headElements = null;
        // headElements is null before this call and is set by it whenever the call returns, even
        // when the script has no dispatchable code.
        var result = doDispatch(rc, container.Page, out headElements);
        
        var previewManager = new PreviewManager(
            _central.FolderScopeSearchContext.GlobalFolderEnvironment,
            _central.RenderEngineContext.PreviewOutputWebServerEnvironment
        );

        result = LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(_central.IsLayoutEditor, result);
        // The second argument is true unless the flavor has Output or the central is the layout
        // editor.
        result = previewManager.ExpandInlineEditingPlaceholdersExtended(result, !_removeInlineEditingPlaceholders && !_central.IsLayoutEditor);
        
        var renderResult = new SingleContainerRenderResult()
        {
            HeadElements = doDispatch(headElements, container.Page),
            Text = result
        };
        
        return renderResult;
    }

    private string doDispatch(HeadElementsToAddToFinishedPage headElements, WebPage page)
    {
        var result = new StringBuilder();

        var whereToDispatch = headElements.GetAll();
        if (whereToDispatch != null)
        {
            whereToDispatch.ForEach(script =>
            {
                // Queues filled while a head element is being rendered are dropped through out _.
                result.Append(doDispatch(script.Text, page, out _));
            });
            headElements.Clear();
        }

        return result.ToString();
    }

    private string doDispatch(DispatchText_t textToProcess, WebPage page, out HeadElementsToAddToFinishedPage headElements)
    {
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess))
        {
            // Plain text gets an empty queue so that Render can iterate it without a null check.
            headElements = new HeadElementsToAddToFinishedPage();
            return textToProcess;
        }

        var context = new RenderingContext
        {
            Page = page,
            FilePath = null,
            CurrentlyRenderedOutputFlavor = outputFlavor,
            MakeAllRenderedUrlsAbsolute = false,
            Shared =
            {
                RenderingCentral = _central,
            },
        };

        var rd = new RenderingDispatcher(context);

        string result;
        try
        {
            result = rd.Process(textToProcess);

            headElements = context.Shared.HeadElementsToAddToFinishedPage; // hier bleiben
        }
        finally
        {
            // Runs whether or not Process throws; on an exception nothing is returned and the
            // caller sees the exception.
            context.Cleanup();
        }
        
        return result;
    }
}

public sealed class SingleContainerRenderResult // #2389
{
    public string Text { get; set; }
    public string HeadElements { get; set; }
}
