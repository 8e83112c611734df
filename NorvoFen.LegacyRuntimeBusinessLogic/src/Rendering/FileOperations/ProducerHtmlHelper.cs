using System.Net;
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	/// <summary>
	/// Tests on HTML fragments of the page items.
	/// </summary>
	public static class ProducerHtmlHelper
	{
		private static readonly Regex ContentTags = new Regex(@"<\s*(img|object|embed|iframe|input|select|textarea|hr|table)\b", RegexOptions.IgnoreCase);
		private static readonly Regex Tags = new Regex(@"<!--.*?-->|<[^>]*>", RegexOptions.Singleline);

		/// <summary>
		/// True when the fragment shows nothing: no text but white space and no element that stands by itself (image, object, form field, rule, table).
		/// </summary>
		public static bool IsHtmlEmpty(string html)
		{
			if (string.IsNullOrEmpty(html)) return true;
			if (ContentTags.IsMatch(html)) return false;

			var text = WebUtility.HtmlDecode(Tags.Replace(html, string.Empty)).Replace('\u00a0', ' ');
			return text.Trim().Length == 0;
		}
	}
}
