/*
 * Minifies JavaScript with NUglify, using code settings loaded once from storage. If NUglify
 * reports errors or throws, it returns the unchanged input, so callers always get runnable script
 * back. Problems go to the trace log with the full input text and source position, and a
 * user-facing warning goes to the optional log target.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using NUglify;
using NUglify.JavaScript;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression
{
    internal sealed class NuglifyJavaScriptCompressor : IJavaScriptCompressor
    {
        private static readonly Lazy<CodeSettings> codeSettings = new Lazy<CodeSettings>(() =>
        {
            var value = PersistanceHelper.RestoreValue("NuglifyJavaScriptCompressor.CodeSettings")?.ToString() ?? string.Empty;
            // Stored text is applied only when it is non-empty, valid JSON; otherwise NUglify's
            // default CodeSettings are used.
            if (string.IsNullOrEmpty(value) || !NorvoFenJsonHelper.IsValidJson(value))
            {
                return new CodeSettings();
            }

            var settings = new CodeSettings();
            // PopulateObject overwrites only the properties present in the JSON, so a document
            // naming one property changes that one and keeps every other default.
            JsonConvert.PopulateObject(value, settings);
            return settings;
        });

        string IJavaScriptCompressor.CompressJavaScript(string javaScript, Encoding encoding, ILogTarget logTarget)
        {
            try
            {
                var result = Uglify.Js(javaScript, codeSettings.Value);
                if (result.HasErrors)
                {
                    foreach (var error in result.Errors)
                    {
                        // Each reported entry writes its own log line and adds one warning to the
                        // log target, so three entries give three target warnings.
                        var errorText = error.IsError ? "ERROR" : "WARNING";
                        LogAndTraceHelper.LogWarn($"{errorText} „{error.ErrorCode}“ ({error.ErrorNumber}) " +
                                                  $"compressing JavaScript with NUglify „{javaScript}“: „{error.Message}“ " +
                                                  $"in file „{error.File}“, line {error.StartLine}:{error.StartColumn}.");

                        logTarget?.LogWarning("JavaScript konnte nicht komprimiert werden.");
                    }
                }

                // Any error discards the whole NUglify result, so the output is never partly
                // minified.
                return result.HasErrors ? javaScript : result.Code;
            }
            catch (Exception ex)
            {
                var message = $"RUNTIME ERROR compressing JavaScript „{javaScript}“ with NUglify: „{ex.Message}“ ";
                LogAndTraceHelper.LogWarn(ex, message);

                logTarget?.LogWarning("JavaScript konnte nicht komprimiert werden.");
                return javaScript;
            }
        }
    }
}
