/*
 * Identifies the table a change log entry refers to, both by number and by name.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    public interface IWebChangeLogProvider
    {
        int TableID { get; }
        string TableName { get; }
    }
}
