// NorvoFen.HtmlSpider.ClientLibrary (a product assembly that is not in the repository; only 006 uses it): what a
// website download fetches and whom it tells. Written from its callers (Webbing/Projects/Import).
using System;
using System.Threading.Tasks;

namespace NorvoFen.HtmlSpider.ClientLibrary
{
	public sealed class HtmlSpiderProcessInformation
	{
		public string DownloadUrl { get; set; }

		public string DestinationFolderPath { get; set; }

		/// <summary>
		/// The folder of the download module; the download runs in this process, so it is not read.
		/// </summary>
		public string ExecutableFolderPath { get; set; }

		public string LogFolderLocation { get; set; }

		/// <summary>
		/// Asked when the site is recognized as made with a known CMS; the download does not recognize any.
		/// </summary>
		public event Func<string, Task<bool>> NotifyAboutCmsTypeDetected;

		public event Action<Exception> NotifyAboutException;

		public event Action<int> ProgressAction;

		internal void OnException(Exception exception) => NotifyAboutException?.Invoke(exception);

		internal void OnProgress(int count) => ProgressAction?.Invoke(count);
	}
}
