/*
 * Hands out one lazily created CommonJsRunnerLogger, shared by every caller through the runner
 * logging interface.
 */
using System;
using JetBrains.Annotations;
using NorvoFen.JavaScriptEngineRunner.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

[PublicAPI]
internal static class DefaultJsRunnerLogger
{
    private static readonly Lazy<IJsRunnerLogger> PrivateInstance = new (
        () =>
        {
            var result = new CommonJsRunnerLogger();

            return result;
        });

    /// <summary>
    /// Lazy's default mode runs the factory once, even with concurrent first callers.
    /// </summary>
    public static IJsRunnerLogger Instance => PrivateInstance.Value;
}
