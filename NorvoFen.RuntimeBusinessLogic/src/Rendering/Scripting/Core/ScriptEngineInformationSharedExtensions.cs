/*
 * Manages the engine held in a ScriptEngineInformationShared. The first EnsureEnginePresent
 * creates the runner, registers a new global object in it, binds the rendering context, and runs
 * the initial script through a guarded run. Later calls return the cached pair, and Cleanup
 * releases it.
 */
using JetBrains.Annotations;
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.EngineHelper;

// ReSharper disable InconsistentNaming

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

public static class ScriptEngineInformationSharedExtensions
{
    public static void Cleanup(this ScriptEngineInformationShared info)
    {
        // The field is cleared before Dispose, so the next EnsureEnginePresent builds a fresh
        // engine.
        var ScriptEngine = info.ScriptEngine;
        {
            info.ScriptEngine = null;

            ScriptEngine?.Dispose();
        }
    }

    public static void EnsureEnginePresent(
        this ScriptEngineInformationShared info,
        RenderingContext renderingContext,
        out JsRunner scriptEngine,
        out BaseInterpreterContextGlobalScriptObject globalContextScriptObject)
    {
        // Later calls ignore renderingContext, so the engine stays bound to the context it was
        // first given.
        if (info.ScriptEngine == null)
        {
            info.ScriptEngine = new JsRunner(DefaultJsRunnerLogger.Instance, DefaultJsRunnerConfiguration.Instance);
            info.ContextGlobalScriptObject = new BaseInterpreterContextGlobalScriptObject();

            info.ContextGlobalScriptObject.AddToScriptEngine(info.ScriptEngine);

            info.User = new RenderingInterpreterUser(renderingContext);
            info.ContextGlobalScriptObject.RenderingContext = renderingContext;
            var builder = RenderingInterpreterBuilderInitial.BuildRunString(renderingContext, info.User);

            RenderingInterpreterHelper.GuardEngineRun(info.ScriptEngine, builder, renderingContext, builder);
        }

        scriptEngine = info.ScriptEngine;
        globalContextScriptObject = info.ContextGlobalScriptObject;
    }
}
