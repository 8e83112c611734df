/*
 * Read-only flag that a progress log target's user exposes about keeping the output window open at
 * the end.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    public interface IProgressLogTargetUser
    {
        bool KeepOutputWindowOpenAtEnd { get; }
    }
}
