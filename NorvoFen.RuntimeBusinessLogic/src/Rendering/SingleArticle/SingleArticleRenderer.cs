/*
 * Renders one article on its own by running a small script that renders it on the article's page.
 * Render dispatches that script with a fresh RenderingContext backed by a dummy rendering central
 * and takes the head elements queued during that render. It then expands layout and inline editing
 * placeholders in the text and dispatches each queued head element into a separate string. The
 * text overload of doDispatch renders one piece, while the queue overload renders and clears a
 * whole queue.
 */
using System.Text;
using MoreLinq.Extensions;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using DispatchText_t = System.String;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.SingleArticle;

internal sealed class SingleArticleRenderer
{
    private WebArticle article;
    private OutputFlavor outputFlavor;

    private readonly IRenderingCentral _central;
    private readonly bool _removeInlineEditingPlaceholders;

    public SingleArticleRenderer(
        WebArticle article,
        OutputFlavor outputFlavor = OutputFlavor.Preview)
    {
        this.article = article;
        this.outputFlavor = outputFlavor;
        
        _central = new MySimplySingleArticleDummyRenderingCentral(this.article.WebProject, this.outputFlavor);
        
        // Inline editing placeholders are removed only for flavors with the Output flag; the
        // default Preview keeps them.
        _removeInlineEditingPlaceholders = this.outputFlavor.HasFlag(OutputFlavor.Output);
    }

    public SingleArticleRenderResult Render()
    {
        var rc = $"<$= project.getArticle({article.ID}).render() /*{nameof(SingleArticleRenderer)}*/ $>";

        HeadElementsToAddToFinishedPage headElements = null;
        var result = doDispatch(rc, article.Page, out headElements);

        var previewManager = new PreviewManager(
            _central.FolderScopeSearchContext.GlobalFolderEnvironment,
            _central.RenderEngineContext.PreviewOutputWebServerEnvironment
        );

        result = LayoutPreviewManager.ExpandLayoutEditingPlaceholdersExtended(_central.IsLayoutEditor, result);
        // The second argument is true only when Output is not set and the central is not the
        // layout editor, which the dummy central never is.
        result = previewManager.ExpandInlineEditingPlaceholdersExtended(result, !_removeInlineEditingPlaceholders && !_central.IsLayoutEditor);

        var renderResult = new SingleArticleRenderResult()
        {
            HeadElements = doDispatch(headElements, article.Page),
            Text = result,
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
                // Head elements queued while a head element is being rendered are discarded
                // through out _.
                result.Append(doDispatch(script.Text, page, out _));
            });
            // Cleared once all entries have been appended.
            headElements.Clear();
        }

        return result.ToString();
    }

    private string doDispatch(DispatchText_t textToProcess, WebPage page, out HeadElementsToAddToFinishedPage headElements)
    {
        // Without dispatchable code the text passes through unchanged, and the caller gets an
        // empty queue rather than none.
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess))
        {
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

            // Read before Cleanup so that the queue filled by this render is captured.
            headElements = context.Shared.HeadElementsToAddToFinishedPage;
        }
        finally
        {
            // Runs even if Process throws; the exception then propagates and no result is
            // returned.
            context.Cleanup();
        }

        return result;
    }
}

public sealed class SingleArticleRenderResult
{
    public string Text { get; set; }
    public string HeadElements { get; set; }
}
