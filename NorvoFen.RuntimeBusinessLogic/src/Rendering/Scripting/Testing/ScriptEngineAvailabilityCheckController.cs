/*
 * Checks that the JavaScript engine can be created and can run a trivial statement. Any failure
 * reaches the caller as an exception, and the runner is disposed either way.
 */
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core; // DefaultJsRunnerConfiguration

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Testing;

public static class ScriptEngineAvailabilityCheckController
{
    public static void RunTests()
    {
        using var jsRunner1 = new JavaScriptEngineRunner.JsRunner(DefaultJsRunnerLogger.Instance,
            DefaultJsRunnerConfiguration.Instance);

        jsRunner1.Execute("var x = 1+2;");
    }
}
