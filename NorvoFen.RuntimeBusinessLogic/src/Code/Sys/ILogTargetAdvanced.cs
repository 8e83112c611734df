/*
 * Adds a warning alert call on top of the full ILogTarget logging contract.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    public interface ILogTargetAdvanced : ILogTarget
    {
        void AlertWarning( string text );
    }
}
