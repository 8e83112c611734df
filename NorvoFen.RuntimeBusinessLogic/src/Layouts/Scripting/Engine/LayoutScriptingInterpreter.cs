/*
 * Runs one layout formula through the shared script engine and returns the text it produced. Run
 * rewrites the formula into script and wraps it in a run string whose body calls
 * lessContext.write. doRun then registers a global object bound to the context, executes the
 * script, and takes and clears the context's result buffer. Script errors are logged and turned
 * into an InterpreterException with source position and text, which the engine is asked to throw.
 */
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Engine;

/// <summary>
/// JavaScript runner.
/// </summary>
public sealed class LayoutScriptingInterpreter
{
    public string Run(LayoutScriptingContext layoutScriptingContext, string runString)
    {
        string preparedFormula = LayoutScriptingInterpreterBuilder.PrepareFormula(runString);
        string preparedRunString = LayoutScriptingInterpreterBuilder.BuildRunString(preparedFormula);
        return doRun(layoutScriptingContext, preparedRunString);
    }

    private static string doRun(LayoutScriptingContext layoutScriptingContext, string runString)
    {
        // Blank input is returned as it is, without touching the engine.
        if (string.IsNullOrWhiteSpace(runString))
        {
            return runString;
        }

        // The buffer must start empty because the result is everything appended during this run;
        // nested evaluations use child contexts with their own buffers, so they do not trip this
        // check.
        if (layoutScriptingContext.ScrintEngineInfo.ScriptEngineResult.Length > 0)
        {
            throw new NorvoFen.RuntimeBusinessLogic.Common.ZpRuntimeBusinessLogicException("Run result ist nicht-leer.");
        }

        // A new global object is made for each run so that write targets this context's buffer.
        var root = new LayoutScriptingInterpreterContextGlobalScriptObject(layoutScriptingContext);
        root.AddToScriptEngine(layoutScriptingContext.Shared.ScriptEngine);

        try
        {
            // With no engine set, nothing runs and the result is the empty buffer.
            layoutScriptingContext.Shared.ScriptEngine?.Execute(runString);
        }
        catch (JsRunnerException running)
        {
            CommonInterfaces.LogAndTraceHelper.LogError(running, "Script error.");

            // A notify exception is replaced by one built from it; any other error stays as the
            // inner exception.
            Exception hiddenRegions = RenderScriptNotifyException.IsRenderScriptNotifyException(running)
                                    ? RenderScriptNotifyException.Create(running)
                                    : running;

            var ie = new InterpreterException(string.Empty, hiddenRegions)
            {
                ErrorDetailsWithStack = running.Description,
                Source = runString,
                SourceLine = running.SourceLine,
                Description = running.GetInnermostException()?.Message,
                LineNumber = running.LineNumber,
                ColumnNumber = running.ColumnNumber,
                CompleteSourceTextWithHiddenRegions = RenderingInterpreterSourceHelper.GetRunString(runString, true, running.LineNumber),
                CompleteSourceText = RenderingInterpreterSourceHelper.GetRunString(runString, true),
                CompleteSourceLines = RenderingInterpreterSourceHelper.GetLines(runString, true),
                SourceFilePath = layoutScriptingContext.FilePath,
                WasCanceled = running.WasCanceled
            };

            // The assembled exception is handed to the engine instead of being thrown here.
            layoutScriptingContext.Shared.ScriptEngine?.ThrowHostException(ie);
        }

        string result = layoutScriptingContext.ScrintEngineInfo.ScriptEngineResult.ToString();
        // Clearing after reading leaves the buffer empty for the next run on this context, as the
        // check above requires.
        layoutScriptingContext.ScrintEngineInfo.ScriptEngineResult.Clear();
        return result;
    }
}
