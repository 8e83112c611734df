/*
 * Adapts the script runner's logging interface to the central application log, sending every
 * message, with or without an exception, to the logger named JsRunner at info level.
 */
using System;
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.JavaScriptEngineRunner.Logging;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;

internal sealed class CommonJsRunnerLogger : IJsRunnerLogger
{
    private const string LoggerName = "JsRunner";

    /// <summary>
    /// Reports active only when info level is on, which is the level both Log overloads write at.
    /// </summary>
    bool IJsRunnerLogger.IsLoggingActive => LogCentral.Current[LoggerName].IsInfoActive;

    JsRunnerStatistics IJsRunnerLogger.Statistics => JsRunner.Statistics;

    void IJsRunnerLogger.Log(string text)
    {
        LogCentral.Current[LoggerName].Info(text);
    }

    void IJsRunnerLogger.Log(Exception x, string text)
    {
        LogCentral.Current[LoggerName].Info(x, text);
    }
}
