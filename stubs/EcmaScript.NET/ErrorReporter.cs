// Stand-in for EcmaScript.NET's ErrorReporter: receives the warnings and errors found while a script is read.
namespace EcmaScript.NET
{
    public interface ErrorReporter
    {
        void Warning(string message, string sourceName, int line, string lineSource, int lineOffset);

        void Error(string message, string sourceName, int line, string lineSource, int lineOffset);

        EcmaScriptRuntimeException RuntimeError(string message, string sourceName, int line, string lineSource, int lineOffset);
    }
}
