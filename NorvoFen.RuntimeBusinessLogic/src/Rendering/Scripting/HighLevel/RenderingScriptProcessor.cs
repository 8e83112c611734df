/*
 * Runs a script through RenderingInterpreter and, for the top-level render of a page, finishes the
 * page afterwards. Scripts and head elements that were queued in the context's shared state during
 * rendering are dispatched once the main output exists. The queued scripts' output is put in front
 * of the result, and the head elements replace a placeholder comment. Each queue is cleared after
 * it is expanded so its entries are not emitted twice.
 */
using System.Text;
using MoreLinq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.HighLevel;

/// <summary>
///     Verarbeitet NorvoFen (4.0) Skripte.
/// </summary>
internal sealed class RenderingScriptProcessor
{
    private RenderingContext context;
    /// <summary>
    /// Marker in the rendered output that is replaced by the expanded head elements.
    /// </summary>
    private const string HtmlHeadPlaceholder = "<!--{{ZP_HTML_HEAD_ADDITIONAL_CONTENT}}-->";

    public RenderingScriptProcessor(RenderingContext context)
    {
        this.context = context;
    }

    public string Process(string textToProcess)
    {
        var result = RenderingInterpreter.Run(context, textToProcess);

        // Only the root context finishes the page; nested renders that have a parent context
        // return the interpreter output as it is.
        if (context.ParentContext == null)
        {
            // aktuelles Rendern ist das Hauptskript
            // dann müssen die read-Scripts nach das Rendern ausgeführt werden
            var cur = context;
            // Needs a page and no article, so an article render skips these finishing steps even
            // when a page is set.
            if (cur is { Page: not null, Article: null })
            {
                // kein Artikel-Rendern 

                // das muss auch gemacht werden, wenn die Ergebnisse leer sein sollten

                // diese Skripte hinzufügen
                result = getExpandedRanScriptsOnFinishedPage() + result;

                // wenn vollendet, dann noch den HTML-Head-Platzhalter ersetzen
                if (result.Contains(HtmlHeadPlaceholder))
                {
                    var headAddition = getExpandedHtmlHeadContentOnFinishedPage();
                    result = result.Replace(HtmlHeadPlaceholder, headAddition);
                }
            }
        }

        return result;
    }

    private string getExpandedRanScriptsOnFinishedPage()
    {
        var result = new StringBuilder();

        var whereToDispatch = context.Shared?.ScriptsToRunOnFinishedPage.GetAll();
        if (whereToDispatch != null)
        {
            whereToDispatch.ForEach(script =>
            {
                result.Append(doDispatch(script.Text, script.FilePath));
            });
            // Cleared after expansion so a later finishing pass does not repeat these scripts.
            context.Shared?.ScriptsToRunOnFinishedPage.Clear();
        }

        return result.ToString();
    }

    private string getExpandedHtmlHeadContentOnFinishedPage()
    {
        var result = new StringBuilder();

        var whereToDispatch = context.Shared?.HeadElementsToAddToFinishedPage.GetAll();
        if (whereToDispatch != null)
        {
            whereToDispatch.ForEach(script =>
            {
                result.Append(doDispatch(script.Text, script.FilePath));
            });
            context.Shared?.HeadElementsToAddToFinishedPage.Clear();
        }

        return result.ToString();
    }

    private string doDispatch(string textToProcess, string filePath)
    {
        // Text without dispatchable code is returned unchanged, and no child context is created.
        if (!textToProcess.DoesContainDispatchableCode(context?.Shared))
        {
            return textToProcess;
        }
        
        // Each queued entry runs in a child clone of the context that is set to that entry's own
        // file path.
        var clone = context.CloneAsChild().SetFilePath(filePath);

        var rd = new RenderingDispatcher(clone);
        return rd.Process(textToProcess);
    }
}
