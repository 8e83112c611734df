/*
 * Ordered levels from Lowest at 0 to Highest at 4, so levels can be compared by their numbers.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Sys
{
    public enum LogLevel
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest
    }
}
