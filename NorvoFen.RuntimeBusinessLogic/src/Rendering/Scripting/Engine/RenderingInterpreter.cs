/*
 * Runs a template through the shared JavaScript engine and returns what the script wrote into the
 * context's result buffer. Run splits the text into eval items and has
 * RenderingInterpreterBuilderSubsequent build one script from them. It then passes that script to
 * doRun and records the elapsed time of the whole call, building included, even when something
 * throws. doRun borrows the shared engine and its global object and points that object at the
 * current context for one execution. Afterwards it reads and clears the result buffer.
 */
using System.Diagnostics;
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.EngineHelper;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

public static class RenderingInterpreter
{
    #region public members

    public static string? Run(RenderingContext? renderingContext, string runString)
    {
        Stopwatch sw = Stopwatch.StartNew();

        try
        {
            string scriptToExecute = RenderingInterpreterBuilderSubsequent.BuildRunString(RenderingInterpreterHelper.SplitText(runString), renderingContext?.FilePath);

            return doRun(renderingContext, scriptToExecute);
        }
        finally
        {
            sw.Stop();

            renderingContext?.Shared?.Statistics.RecordScriptRun(sw.Elapsed);
        }
    }

    #endregion

    #region private members

    private static string? doRun(RenderingContext? renderingContext, string runString)
    {
        if (string.IsNullOrWhiteSpace(runString))
        {
            return runString;
        }

        // The result buffer must be empty before the run, because everything in it afterwards is
        // returned as this run's output and then cleared.
        if (renderingContext?.ScriptEngineInfo?.ScriptEngineResult.Length > 0)
        {
            throw new ZpRuntimeBusinessLogicException("Run result ist nicht-leer.");
        }

        if (renderingContext?.Shared != null)
        {
            renderingContext.Shared.ScriptEngineInfo.EnsureEnginePresent(renderingContext, out JsRunner? engine, out BaseInterpreterContextGlobalScriptObject? globalScriptObject);
            // The context the shared global object held before is kept here and put back once
            // execution ends.
            RenderingContext? renderContextBak = globalScriptObject?.RenderingContext;

            if (globalScriptObject != null)
            {
                globalScriptObject.RenderingContext = renderingContext;

                // The restore runs in the finally block, so it also happens when GuardEngineRun
                // throws.
                try
                {
                    RenderingInterpreterHelper.GuardEngineRun(engine, runString, renderingContext, runString);
                }
                finally
                {
                    globalScriptObject.RenderingContext = renderContextBak;
                }
            }

            // When no global object is available, no script runs, but the buffer is still read and
            // cleared.
            string? result = renderingContext.ScriptEngineInfo?.ScriptEngineResult.ToString();

            renderingContext.ScriptEngineInfo?.ScriptEngineResult.Clear();

            return result;
        }

        return null;
    }

    #endregion
}
