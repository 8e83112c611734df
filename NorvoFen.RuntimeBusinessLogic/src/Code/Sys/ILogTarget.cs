/*
 * Extends the simple log target with a level-tagged overload of each log call and a call that
 * writes the log to a file.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    public interface ILogTarget: ILogTargetSimple
    {                
        void Log( LogLevel level, string text );
        void LogError( LogLevel level, string text );
        void LogWarning( LogLevel level, string text );
        
        void WriteLogToFile();

        /// <summary>
        /// Write-only, with no getter, so callers cannot read the current setting back.
        /// </summary>
        bool AutoBreak { set; }
    }
}
