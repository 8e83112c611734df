/*
 * A plain holder that pairs a text with a URL for form assets.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms
{
	public class FormAssetUrlInfo
	{
		public string Text { get; set; }
		public string Url { get; set; }
	}
}
