/*
 * Minifies JavaScript with the YUI compressor and falls back to the unchanged input whenever the
 * compressor reports any problem. A private error reporter collects warnings and errors, logs each
 * one and raises a HasError flag. The caller checks that flag after Compress to choose which text
 * to return. A runtime error is logged together with the collected diagnostics and also yields the
 * original script. Any other exception is wrapped in a business-logic exception that carries the
 * script.
 */
using System.Text;
using Newtonsoft.Json;
using Yahoo.Yui.Compressor;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing.CoreCompression;

internal sealed class YahooJavaScriptCompressor : IJavaScriptCompressor
{
    /// <summary>
    /// A new reporter is created for each call, so diagnostics from one script never mix with
    /// another.
    /// </summary>
    string IJavaScriptCompressor.CompressJavaScript(string javaScript, Encoding encoding, ILogTarget logTarget)
    {
        var eer = new MyJavaScriptErrorReporter(javaScript, logTarget);
        try
        {
            var yjsc = new JavaScriptCompressor
            {
                ThreadCulture = System.Globalization.CultureInfo.InvariantCulture,
                Encoding = encoding,
                LineBreakPosition = -1,
                CompressionType = CompressionType.None,
                ErrorReporter = eer,
                ObfuscateJavascript = false,
                DisableOptimizations = true,
                PreserveAllSemicolons = false,
                IgnoreEval = true,
            };
            var javaScriptCompressed = yjsc.Compress(javaScript);
            // Warnings also set HasError, so even a single warning makes the method return the
            // input unchanged.
            return eer.HasError ? javaScript : javaScriptCompressed;
        }
        catch (EcmaScript.NET.EcmaScriptRuntimeException ere)
        {
            // The script text, exception position and source line all go into one warning. The
            // reporter's collected warnings and errors are then logged separately as indented
            // JSON.
            var message = $"RUNTIME ERROR compressing JavaScript „{javaScript}“: „{ere.Message}“ " +
                          $"in file „{ere.SourceName}“, " +
                          $"line {ere.LineNumber}:{ere.ColumnNumber} („{ere.LineSource}“).";
            LogAndTraceHelper.LogWarn(ere, message);
            message = "Warnings: " + JsonConvert.SerializeObject(eer.Warnings, Formatting.Indented);
            LogAndTraceHelper.LogWarn(message);
            message = "Errors: " + JsonConvert.SerializeObject(eer.Errors, Formatting.Indented);
            LogAndTraceHelper.LogWarn(message);
            logTarget?.LogWarning("JavaScript konnte nicht komprimiert werden.");
            return javaScript;
        }
        catch (Exception ex)
        {
            // Keeps the original exception as the inner exception and attaches the full script
            // under the "javascript" data key.
            var zex = new ZpRuntimeBusinessLogicException(ex.Message, ex);
            zex.Data["javascript"] = javaScript;
            throw zex;
        }
    }

    /// <summary>
    /// Receives the parser's callbacks and records each warning and error for later JSON logging.
    /// Every callback also sends the same fixed message to the optional log target.
    /// </summary>
    private sealed class MyJavaScriptErrorReporter : EcmaScript.NET.ErrorReporter
    {
        /// <summary>
        /// The script text, repeated in every log line so that a failure can be matched to its
        /// input.
        /// </summary>
        private string eer;
        private ILogTarget ees;

        public MyJavaScriptErrorReporter(string javaScript, ILogTarget logTarget)
        {
            eer = javaScript;
            ees = logTarget;
            _warnings = new List<Warning>();
            _errors = new List<Error>();
        }

        /// <summary>
        /// Returns snapshots, so callers cannot change the internal lists.
        /// </summary>
        public Warning[] Warnings => _warnings.ToArray();
        public Error[] Errors => _errors.ToArray();
        public bool HasError { get; private set; }

        #region ErrorReporter

        /// <summary>
        /// Logged as a warning but counted as a failure through HasError, exactly like an error.
        /// </summary>
        void EcmaScript.NET.ErrorReporter.Warning(string message,
            string sourceName, int line, string lineSource, int lineOffset)
        {
            var text = $"WARNING compressing JavaScript „{eer}“: „{message}“ " +
                             $"in file „{sourceName}“, line {line}:{lineOffset} („{lineSource}“).";
            LogAndTraceHelper.LogWarn(text);
            ees?.LogWarning("JavaScript konnte nicht komprimiert werden.");
            _warnings.Add(new Warning
            {
                Message = message,
                SourceName = sourceName,
                Line = line,
                LineSource = lineSource,
                LineOffset = lineOffset,
            });
            HasError = true;
        }

        void EcmaScript.NET.ErrorReporter.Error(string message, string sourceName,
            int line, string lineSource, int lineOffset)
        {
            var text = $"ERROR compressing JavaScript „{eer}“: „{message}“ " +
                             $"in file „{sourceName}“, line {line}:{lineOffset} („{lineSource}“).";
            LogAndTraceHelper.LogError(text);
            ees?.LogWarning("JavaScript konnte nicht komprimiert werden.");
            _errors.Add(new Error
            {
                Message = message,
                SourceName = sourceName,
                Line = line,
                LineSource = lineSource,
                LineOffset = lineOffset,
            });
            HasError = true;
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so the reporter's caller decides whether
        /// to throw. Unlike the other callbacks it adds nothing to the lists. Instead it attaches
        /// the errors and warnings collected so far, as JSON, to the exception's data.
        /// </summary>
        EcmaScript.NET.EcmaScriptRuntimeException EcmaScript.NET.ErrorReporter.RuntimeError(string message,
            string sourceName, int line, string lineSource, int lineOffset)
        {
            var text = "RUNTIME ERROR compressing JavaScript with Yahoo " +
                       $"„{eer}“: „{message}“ in file „{sourceName}“, line {line}:{lineOffset} („{lineSource}“).";
            LogAndTraceHelper.LogError(text);
            ees?.LogWarning("JavaScript konnte nicht komprimiert werden.");
            HasError = true;
            var ere = new EcmaScript.NET.EcmaScriptRuntimeException(message, sourceName, line, lineSource, lineOffset);
            ere.Data["javascript"] = eer;
            ere.Data["errors"] = JsonConvert.SerializeObject(_errors.ToArray(), Formatting.Indented);
            ere.Data["warnings"] = JsonConvert.SerializeObject(_warnings.ToArray(), Formatting.Indented);
            return ere;
        }

        #endregion

        private readonly List<Warning> _warnings;
        private readonly List<Error> _errors;
    }

    #region Warning

    /// <summary>
    /// These are plain data holders, serialized with JsonConvert into the log messages and into the
    /// exception data.
    /// </summary>
    [Serializable]
    private sealed class Warning
    {
        public string Message { get; set; }
        public string SourceName { get; set; }
        public int Line { get; set; }
        public string LineSource { get; set; }
        public int LineOffset { get; set; }
    }

    #endregion

    #region Error

    [Serializable]
    private sealed class Error
    {
        public string Message { get; set; }
        public string SourceName { get; set; }
        public int Line { get; set; }
        public string LineSource { get; set; }
        public int LineOffset { get; set; }
    }

    #endregion
}
