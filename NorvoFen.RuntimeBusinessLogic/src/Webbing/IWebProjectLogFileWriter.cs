/*
 * One-method contract that writes a text string to a log file.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
	public interface IWebProjectLogFileWriter
	{
		void WriteTextToLogFile(string textToWrite);
	}

}
