/*
 * Minifies JavaScript and CSS with the YUI compressor and hands HTML to HtmlCompressor. For
 * JavaScript, a private error reporter logs every warning and error and sets a flag. If that flag
 * is set, the method returns the input unchanged, as it also does on an
 * EcmaScriptRuntimeException. Other exceptions are rethrown wrapped, with the script attached.
 * Null or empty input is returned untouched by all three methods.
 */
using EcmaScript.NET;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Yahoo.Yui.Compressor;
using NorvoFen.RuntimeBusinessLogic.Common;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
  internal static class CompressionHelper
  {
    public static string CompressJavaScript(string javaScript, Encoding encoding)
    {
      if (String.IsNullOrEmpty(javaScript))
      {
        return javaScript;
      }

      try
      {
        var reporter = new MyJavaScriptErrorReporter(javaScript);
        var jsCompressor = new JavaScriptCompressor
        {
          LineBreakPosition = -1,  // Options.LineBreak,
          ThreadCulture = CultureInfo.InvariantCulture,
          Encoding = encoding,
          CompressionType = CompressionType.Standard,  // Options.Preprocess
          ErrorReporter = reporter,
          ObfuscateJavascript = false,  // Options.Obfuscate
          DisableOptimizations = true, // Options.NoOptimize
          PreserveAllSemicolons = false,  // Options.PreserveSemi
          IgnoreEval = true,
        };

        var tmp = jsCompressor.Compress(javaScript);
        // Warnings set HasError too, so a single warning discards the compressed output.
        return reporter.HasError ? javaScript : tmp;
      }
      catch (EcmaScriptRuntimeException erx)
      {
        LogCentral.Current.Warn($"RUNTIME ERROR compressing JavaScript „{javaScript}“: „{erx.Message}“ in file „{erx.SourceName}“, line {erx.LineNumber}:{erx.ColumnNumber} („{erx.LineSource}“).");
        return javaScript;
      }
      catch (Exception ex)
      {
        // The wrapper keeps the original exception as its inner exception and stores the script
        // under the javascript data key, so callers see the failing input.
        var newException = new ZpRuntimeBusinessLogicException(ex.Message, ex);
        newException.Data["javascript"] = javaScript;
        throw newException;
      }
    }


    /// <summary>
    /// Record of one reported warning. Error below has the same shape, and both are collected only
    /// to be attached to a runtime-error exception.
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

    [Serializable]
    private sealed class Error
    {
      public string Message { get; set; }
      public string SourceName { get; set; }
      public int Line { get; set; }
      public string LineSource { get; set; }
      public int LineOffset { get; set; }
    }


    /// <summary>
    /// Bound to one script. Its lists and HasError build up over a single Compress call, which is
    /// why CompressJavaScript creates a new instance per call.
    /// </summary>
    private sealed class MyJavaScriptErrorReporter : ErrorReporter
    {
      private readonly string _javaScript;
      private readonly List<Warning> _warnings = new List<Warning>();
      private readonly List<Error> _errors = new List<Error>();


      public MyJavaScriptErrorReporter(string javaScript)
      {
        this._javaScript = javaScript;
      }


      public bool HasError { get; private set; }


      /// <summary>
      /// Each warning is logged with the full script text and counted as an error through HasError.
      /// </summary>
      void ErrorReporter.Warning(string message, string sourceName, int line, string lineSource, int lineOffset)
      {
        LogCentral.Current.Warn($"WARNING compressing JavaScript „{_javaScript}“: „{message}“ in file „{sourceName}“, line {line}:{lineOffset} („{lineSource}“).");
        _warnings.Add(new Warning { Message = message, SourceName = sourceName, Line = line, LineSource = lineSource, LineOffset = lineOffset });
        HasError = true;
      }

      void ErrorReporter.Error(string message, string sourceName, int line, string lineSource, int lineOffset)
      {
        LogCentral.Current.Warn($"ERROR compressing JavaScript „{_javaScript}“: „{message}“ in file „{sourceName}“, line {line}:{lineOffset} („{lineSource}“).");
        _errors.Add(new Error { Message = message, SourceName = sourceName, Line = line, LineSource = lineSource, LineOffset = lineOffset });
        HasError = true;
      }


      /// <summary>
      /// Returns the exception rather than throwing it, with the script and the errors and warnings
      /// collected so far stored in its Data.
      /// </summary>
      EcmaScriptRuntimeException ErrorReporter.RuntimeError(string message, string sourceName, int line, string lineSource, int lineOffset)
      {
        LogCentral.Current.Warn($"RUNTIME ERROR compressing JavaScript „{_javaScript}“: „{message}“ in file „{sourceName}“, line {line}:{lineOffset} („{lineSource}“).");
        HasError = true;

        var ex = new EcmaScriptRuntimeException(message, sourceName, line, lineSource, lineOffset);
        ex.Data["javascript"] = _javaScript;
        ex.Data["errors"] = _errors.ToArray();
        ex.Data["warnings"] = _warnings.ToArray();

        return ex;
      }
    }

    /// <summary>
    /// Unlike the JavaScript path, failures from the compressor are not caught here and reach the
    /// caller.
    /// </summary>
    public static string CompressCss(string css)
    {
      if (String.IsNullOrEmpty(css))
      {
        return css;
      }

      var cssCompressor = new CssCompressor
      {
        LineBreakPosition = -1,  // Options.LineBreak,
        CompressionType = CompressionType.Standard,  // Options.Preprocess
        RemoveComments = true,  // Options.CssRemoveComments
      };

      var result = cssCompressor.Compress(css);
      return result;
    }

    public static string CompressHtml(HtmlCompressionInformation information)
    {
      // A null information object and an empty Html value both bypass compression.
      if (!string.IsNullOrEmpty(information?.Html))
      {
        var r = HtmlCompressor.Compress(information);
        return r;
      }
      else
      {
        return information?.Html;
      }
    }
  }
}
