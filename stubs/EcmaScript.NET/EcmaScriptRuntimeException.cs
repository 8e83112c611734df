// Stand-in for EcmaScript.NET's EcmaScriptRuntimeException: a script error with its place in the source.
using System;

namespace EcmaScript.NET
{
    [Serializable]
    public class EcmaScriptRuntimeException : Exception
    {
        public EcmaScriptRuntimeException(string message, string sourceName, int lineNumber, string lineSource, int columnNumber)
            : base(message)
        {
            SourceName = sourceName;
            LineNumber = lineNumber;
            LineSource = lineSource;
            ColumnNumber = columnNumber;
        }

        public string SourceName { get; }

        public int LineNumber { get; }

        public string LineSource { get; }

        public int ColumnNumber { get; }
    }
}
