/*
 * Creates one shared runner configuration on first use, with the preferred implementation read
 * from persisted storage under JsRunner.PreferedImplementation.
 */
using System;
using JetBrains.Annotations;
using NorvoFen.JavaScriptEngineRunner;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

[PublicAPI]
internal static class DefaultJsRunnerConfiguration
{
    private static readonly Lazy<JsRunnerConfiguration> PrivateInstance = new (
        () =>
        {
            // When nothing is stored, PreferedImplementation stays null. The value is read only
            // once, so later changes to storage do not reach this instance.
            var result = new JsRunnerConfiguration
                             {
                                 PreferedImplementation = PersistanceHelper.RestoreValue("JsRunner.PreferedImplementation")?.ToString()
                             };

            return result;
        });

    public static JsRunnerConfiguration Instance => PrivateInstance.Value;
}
