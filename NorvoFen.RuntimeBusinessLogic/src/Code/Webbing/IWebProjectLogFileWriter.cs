/*
 * Writes the given text to the web project's log file.
 */
using System.Windows.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    public interface IWebProjectLogFileWriter
    {
        void WriteTextToLogFile( string textToWrite );
    }
}
