using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
	/// <summary>
	/// This class tokenizes a string and produces the words. 
	/// </summary>
	internal static class PageKeywordsWordTokenizer
	{
		#region Additional Methods

		/// <summary>
		/// Tokenize www pages
		/// </summary>
		/// <param name="text">The source text</param>
		/// <returns>A collection of keywords extracted from the source text</returns>
		public static string[] Tokenize(string text)
		{
			if (string.IsNullOrEmpty(text))
				return new string[0];

			text = text.Trim();
			if (!string.IsNullOrEmpty(text))
				return doTokenize(text);

			return new string[0];
		}

		/// <summary>
		/// Script and style blocks are removed before the generic tag strip so that their contents
		/// do not become words.
		/// </summary>
		private static string[] doTokenize(string text)
		{
			var result = text;
			result = removeCertainHtmlBlocks(result);

			result = RXRemoveHtmlTags.Replace(result, " ").Trim();
			// Entities such as "&nbsp;" become a space. This can leave leading whitespace, e.g.
			// "&amp;x" becomes " x", which splits into "" and "x". An entity of a letter or digit
			// is decoded in place, so "M&uuml;ller" stays one word.
			result = RXRemoveHtmlEntities.Replace(result, m => char.IsLetterOrDigit(m.Value.HtmlDecode()[0]) ? m.Value.HtmlDecode() : " ");

			if (string.IsNullOrEmpty(result))
				return new string[0];

			result = result.HtmlDecode();
			var tokenArray = RXRemoveMultipleWhiteSpaces.Split(result);

			if (tokenArray.Length <= 0 && !string.IsNullOrEmpty(result))
				//weird condition found in production: text has at least one character but the split returns no items
				return new[] { result };

			// Punctuation is trimmed from each word but empty results are kept, so "--" yields an
			// empty entry.
			return (from singleWord in tokenArray
					select prepareWord(singleWord)
					).ToArray();
		}

		private static string removeCertainHtmlBlocks(string html)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			html = removeHtmlBlock(html, "script");
			html = removeHtmlBlock(html, "style");

            return html;
		}

		private static string removeHtmlBlock(string html, string tagName)
		{
			// The lazy match removes from an opening tag to the first closing tag of the same
			// name. An unclosed block stays.
			return Regex.Replace(
				html,
				string.Format("<{0}[^>]*>.*?</{0}[^>]*>", tagName),
				string.Empty,
				RegexOptions.Singleline | RegexOptions.IgnoreCase
			);
		}

		private static string prepareWord(string singleWord)
		{
			return singleWord.Trim(' ', '.', '-', ',', ';', '\t', '\r', '\n', '?', '!', '"', '\'', ':', '+');
		}
		#endregion Additional Methods

		#region Constants

		private static readonly Regex RXRemoveHtmlTags = new Regex(
			"<[^>]*>", RegexOptions.Singleline
		);

		private static readonly Regex RXRemoveHtmlEntities = new Regex(
			"&[^;]*;", RegexOptions.Singleline
		);

		private static readonly Regex RXRemoveMultipleWhiteSpaces = new Regex("\\s+", RegexOptions.Singleline);

		#endregion Constants
	}
}
