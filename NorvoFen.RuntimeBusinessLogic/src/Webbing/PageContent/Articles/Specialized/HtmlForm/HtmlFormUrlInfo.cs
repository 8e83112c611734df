/*
 * Pairs a display text with a URL.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
	public class HtmlFormUrlInfo
	{
		public string Text { get; set; }

		public string Url { get; set; }
	}
}
