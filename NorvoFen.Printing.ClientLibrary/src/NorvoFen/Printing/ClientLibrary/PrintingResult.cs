/*
 * Holds the temporary PDF path that a successful print leaves on disk.
 */
namespace NorvoFen.Printing.ClientLibrary
{
	public class PrintingResult
	{
		public string TemporaryPdfFilePath { get; set; }
	}
}
