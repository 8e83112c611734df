/*
 * Runs embedded scripts in rendered text, then dispatches the result again. Process returns text
 * without a script unchanged; otherwise it checks for cancellation and runs a
 * RenderingScriptProcessor over the text. When the script output holds further macros, it hands
 * that output to a RenderingDispatcher on a child context. The time spent, nested dispatch
 * included, is recorded in the shared statistics even when processing throws.
 */
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.HighLevel;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros;

/// <summary>
/// Macros for 'tocdocument', 'articlemanager'
/// </summary>
internal sealed class RenderingScriptingMacrosNew
{
    private readonly RenderingContext context;

    public RenderingScriptingMacrosNew(RenderingContext context)
    {
        this.context = context;
    }

    public string Process(string textToProcess)
    {
        if(!RenderingInterpreterHelper.ContainsScript(textToProcess))
        {
            return textToProcess;
        }

        // Started only after the script check, so texts without a script add no timing entries.
        var stopwatch = Stopwatch.StartNew();

        context.Shared.RenderingCentral.RenderEngineContext.Gui?.Cancelable.CheckThrowCancel();

        try
        {
            return doProcess(textToProcess);
        }
        finally
        {
            stopwatch.Stop();
            context.Shared.Statistics.RecordScriptEngineCall(stopwatch.Elapsed);
        }
    }

    private string doProcess(string textToProcess)
    {
        var processor = new RenderingScriptProcessor(context);

        var textToProcessTemp = processor.Process(textToProcess);

        textToProcessTemp = doDispatch(textToProcessTemp);

        return textToProcessTemp;
    }

    private string doDispatch(string textToProcess)
    {
        if(RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, context?.Shared))
        {
            var dispatcher = new RenderingDispatcher(context!.CloneAsChild());

            return dispatcher.Process(textToProcess);
        }

        return textToProcess;
    }
}
