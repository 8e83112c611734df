using System;
using System.Runtime.InteropServices.ComTypes;

namespace NorvoFen.SuperSlimScriptingEngine
{
    /// <summary>
    /// A script error reported by the engine through IActiveScriptSite.OnScriptError; LineNumber is
    /// zero-based as the engine reports it, and the inner exception is the host exception that caused
    /// the error, if any.
    /// </summary>
    public class SlimScriptEngineException : Exception
    {
        public SlimScriptEngineException(string message)
            : base(message)
        {
        }

        public SlimScriptEngineException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public EXCEPINFO ExcepInfo { get; set; }
        public string Description { get; set; }
        public int LineNumber { get; set; }
        public int ColumnNumber { get; set; }
        public string SourceLine { get; set; }
        public uint SourceContext { get; set; }
        public bool WasCanceled { get; set; }
        public string FullSourceCode { get; set; }
    }
}
