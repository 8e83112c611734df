/*
 * Logging sink for the engine, which checks IsLoggingActive before each log block and only then
 * updates Statistics.
 */
using System;

namespace NorvoFen.SuperSlimScriptingEngine.Logging
{
    public interface ISlimScriptEngineLogger
    {
        bool IsLoggingActive { get; }
        void Log(string text);
        void Log(Exception x, string text = "");

        SlimeScriptEngineStatistics Statistics { get; }
    }
}
