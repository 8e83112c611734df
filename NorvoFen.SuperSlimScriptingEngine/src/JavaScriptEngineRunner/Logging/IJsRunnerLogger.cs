// Part of NorvoFen.JavaScriptEngineRunner, the product's missing script runner assembly, written here in 011 (see README).
using System;

namespace NorvoFen.JavaScriptEngineRunner.Logging
{
    /// <summary>
    /// IsLoggingActive is checked before every log call.
    /// </summary>
    public interface IJsRunnerLogger
    {
        bool IsLoggingActive { get; }
        JsRunnerStatistics Statistics { get; }
        void Log(string text);
        void Log(Exception x, string text = "");
    }
}
