/*
 * Runs a text through a fixed sequence of macro processors for one RenderingContext. All work is
 * skipped when a quick check finds nothing to dispatch, and each call that does real work is timed
 * into the shared statistics.
 */
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core;

/// <summary>
/// Processes the output text and finds and executes all rendering notifications.
/// </summary>
internal sealed class RenderingDispatcher(RenderingContext renderingContext)
{
    /// <summary>
    /// Processes the given text and resolves macros (commands).
    /// Macrotexts are replaced.
    /// </summary>
    /// <returns>The processed text.</returns>
    public string Process(string textToProcess)
    {
        // With a null context or a null Shared this falls back to the uncached check; text without
        // markers is returned unchanged with no depth check and no timing.
        bool containsDispatchableCode = RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, renderingContext?.Shared);
        if (containsDispatchableCode == false)
            return textToProcess;

        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        // Thrown before the try block, so a depth violation is never recorded as a dispatcher
        // call.
        renderingContext.CheckNestingDepth();
        try
        {
            renderingContext?.DumpDebug(textToProcess);
            return doProcess(textToProcess);
        }
        finally
        {
            stopwatch.Stop();
            renderingContext?.Shared?.Statistics.RecordDispatcherCall(stopwatch.Elapsed);
        }
    }

    private string doProcess(string textToProcess)
    {
        string result = textToProcess;
        // Includes run first, so text they bring in is also seen by the text, attribute, object ID
        // and scripting stages that follow, each stage working on the previous stage's output.
        result = new RenderingIncludeMacrosNew(renderingContext).Process(result);
        result = new RenderingTextMacrosNew(renderingContext).Process(result);
        result = new RenderingAttributeMacrosNew(renderingContext).Process(result);
        result = new RenderingObjectIDMacrosNew(renderingContext).Process(result);
        result = new RenderingScriptingMacrosNew(renderingContext).Process(result);
        return result;
    }
}
