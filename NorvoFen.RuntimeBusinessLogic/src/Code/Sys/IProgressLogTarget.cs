/*
 * Extends the advanced log target with progress text setters, a stop check, and a settable user
 * whose KeepOutputWindowOpenAtEnd flag it can read.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    public interface IProgressLogTarget: ILogTargetAdvanced
    {   
        void CheckAsyncStopProcessing();
        void SetProgressText( string text );
        void SetCompleteProgressText( string text );

        IProgressLogTargetUser User { get; set; }
    }
}
