/*
 * Base logging contract with plain, error and warning messages and no level; ILogTarget and the
 * interfaces derived from it build on it.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    public interface ILogTargetSimple
    {
        void Log( string text );
        void LogError( string text );
        void LogWarning( string text );
    }
}
