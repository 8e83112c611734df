/*
 * Exposes the global functions to the engine under the name "lessContext" and adds write, through
 * which the generated run string hands its result back into the context's buffer.
 */
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Dom;

/// <summary>
/// JavaScript runner.
/// </summary>
public sealed class LayoutScriptingInterpreterContextGlobalScriptObject : GlobalLayoutScriptingFunctions
{
    private IJsRunner _engine = null!;

    internal LayoutScriptingInterpreterContextGlobalScriptObject(LayoutScriptingContext layoutScriptingContext)
        : base(layoutScriptingContext)
    {
    }
    
    internal void AddToScriptEngine(IJsRunner engine)
    {
        _engine = engine;
        // With a null engine nothing is registered.
        engine?.AddHostObject("lessContext", this);
    }

    public void write(object? text = null)
    {
        // A null argument writes nothing, so the run result stays empty.
        if (text != null)
        {
            this.Context.ScrintEngineInfo.ScriptEngineResult.Append(text.ToStringIntelligent());
        }
    }
}
