// NorvoFen.HtmlImporter.ClientLibrary (a product assembly that is not in the repository; only 006 uses it): what an
// HTML import reads and whom it tells. Written from its callers (Webbing/Projects/Import).
using System;

namespace NorvoFen.HtmlImporter.ClientLibrary
{
	public sealed class HtmlImporterProcessInformation
	{
		/// <summary>
		/// The folder with the HTML pages to import.
		/// </summary>
		public string SourceFolderPath { get; set; }

		/// <summary>
		/// The folder of the import module; the import runs in this process, so it is not read.
		/// </summary>
		public string ExecutableFolderPath { get; set; }

		public string LogFolderLocation { get; set; }

		public event Action<Exception> NotifyAboutException;

		public event Action<int> ProgressAction;

		/// <summary>
		/// Gets the result as JSON (an <c>ImportedModel</c>).
		/// </summary>
		public event Action<string> FinishedImporting;

		/// <summary>
		/// Asks the caller to download a URL into a folder (not raised for a local folder).
		/// </summary>
		public event Action<string, string> NeedDownload;

		internal void OnException(Exception exception) => NotifyAboutException?.Invoke(exception);

		internal void OnProgress(int percent) => ProgressAction?.Invoke(percent);

		internal void OnFinished(string resultJson) => FinishedImporting?.Invoke(resultJson);

	}
}
