/*
 * Turns page text or HTML into a list of keyword tokens. Tokenize rejects null, empty and
 * whitespace-only input, then doTokenize removes script and style blocks, tags and entities,
 * decodes what is left, splits it on whitespace runs and trims punctuation from each piece.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
	internal static class PageKeywordsWordTokenizer
	{
		private static readonly Regex RXRemoveHtmlTags = new Regex("<[^>]*>", RegexOptions.Singleline);
		private static readonly Regex RXRemoveHtmlEntities = new Regex(@"&[^;]*;", RegexOptions.Singleline);
		private static readonly Regex RXRemoveMultipleWhiteSpaces = new Regex(@"\s+", RegexOptions.Singleline);


		public static string[] Tokenize(string text)
		{
			if (string.IsNullOrEmpty(text))
				return new string[0];

			// Whitespace-only input becomes empty here and so returns an empty array instead of
			// being tokenized.
			text = text.Trim();

			if (!string.IsNullOrEmpty(text))
				return doTokenize(text);

			return new string[0];
		}

		private static string[] doTokenize(string text)
		{
			string simpleText = text;

			// Script and style blocks go before the generic tag strip; otherwise only their tags
			// would be removed and their code or rules would end up as words.
			simpleText = removeCertainHtmlBlocks(simpleText);
			// Tags become a space rather than nothing, so "one<br>two" splits into two words
			// instead of "onetwo".
			simpleText = RXRemoveHtmlTags.Replace(simpleText, " ").Trim();
			// Entities become spaces before decoding, so the later HtmlDecode sees few or no
			// entities; an entity of a letter or digit is decoded in place, so "M&uuml;ller" stays
			// one word.
			simpleText = RXRemoveHtmlEntities.Replace(simpleText, m => char.IsLetterOrDigit(PathHelper.HtmlDecode(m.Value)[0]) ? PathHelper.HtmlDecode(m.Value) : " ");
			if(string.IsNullOrEmpty(simpleText))
				return new string[0];

			simpleText = PathHelper.HtmlDecode(simpleText);

			var words = PageKeywordsWordTokenizer.RXRemoveMultipleWhiteSpaces.Split(simpleText);
			if (words.Length <= 0 && !string.IsNullOrEmpty(simpleText))
				return new[] {simpleText};
			// A token made only of trimmed characters, such as "--", comes out as an empty string
			// and is kept in the array.
			return words
				.Select(prepareWord)
				.ToArray();
		}
		private static string removeCertainHtmlBlocks(string html)
		{
			if(string.IsNullOrEmpty(html))
				return html;

			// REMOVE WHOLE SCRIPTS AND STYLES
			html = removeHtmlBlock(html, "script");
			html = removeHtmlBlock(html, "style");

			return html;
		}

		private static string removeHtmlBlock(string html, string tagName)
		{
			// The lazy ".*?" ends each match at the nearest closing tag, so two script blocks with
			// text between them are removed separately and the text stays. Singleline lets a block
			// span lines.
			return Regex.Replace(html, string.Format("<{0}[^>]*>.*?</{0}[^>]*>", tagName), string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}
		private static string prepareWord(string singleWord)
		{
			return singleWord.Trim(' ', '.', '-', ',', ';', '\t', '\r', '\n', '?', '!', '"', '\'', ':', '+');
		}
	}
}
