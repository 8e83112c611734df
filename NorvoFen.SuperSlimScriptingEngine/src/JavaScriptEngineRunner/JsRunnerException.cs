// Part of NorvoFen.JavaScriptEngineRunner, the product's missing script runner assembly, written here in 011 (see README).
using System;

namespace NorvoFen.JavaScriptEngineRunner
{
    /// <summary>
    /// A script error out of JsRunner.Execute; LineNumber counts from one, and SourceLine is that
    /// line's text.
    /// </summary>
    public class JsRunnerException : Exception
    {
        public JsRunnerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public string Description { get; set; }
        public string SourceLine { get; set; }
        public int LineNumber { get; set; }
        public int ColumnNumber { get; set; }
        public bool WasCanceled { get; set; }
    }
}
