/*
 * Bundles the script engine, its global script object, the rendering user and a layout scripting
 * controller. EnsureEnginePresent fills in the first three together, and Cleanup clears only the
 * engine.
 */
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public sealed class ScriptEngineInformationShared
{
    public JsRunner ScriptEngine { get; set; }

    public BaseInterpreterContextGlobalScriptObject ContextGlobalScriptObject { get; set; }

    public RenderingInterpreterUser User { get; set; }

    public LayoutScriptingController LayoutScriptingController { get; set; }
}
