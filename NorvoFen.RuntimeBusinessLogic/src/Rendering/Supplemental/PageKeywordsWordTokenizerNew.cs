/*
 * Turns a text or HTML fragment into word tokens. Tokenize returns an empty array for null, empty
 * or all-whitespace input and passes anything else to doTokenize, which runs the steps in a fixed
 * order: drop script and style blocks, turn the remaining tags into spaces, replace entities,
 * HTML-decode, split on whitespace runs and trim punctuation from both ends of each piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

internal static class PageKeywordsWordTokenizerNew
{
    /// <summary>
    /// Matches any tag, including ones that span lines because of Singleline; each match becomes a
    /// space so the words on either side stay apart.
    /// </summary>
    private static readonly Regex RXRemoveHtmlTags = new Regex(@"<[^>]*>", RegexOptions.Singleline);
    private static readonly Regex RXRemoveHtmlEntities = new Regex(@"&[^;]*;", RegexOptions.Singleline);

    private static readonly Regex RXRemoveMultipleWhiteSpaces = new Regex(@"\s+", RegexOptions.Singleline);

    public static IEnumerable<string> Tokenize(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Array.Empty<string>();
        }

        text = text.Trim();

        if (string.IsNullOrEmpty(text))
        {
            return Array.Empty<string>();
        }

        return doTokenize(text);
    }

    private static string[] doTokenize(string text)
    {
        var html = text;

        // Script and style blocks go first, so their inner code is dropped entirely rather than
        // surviving as words once the tags are stripped.
        html = removeCertainHtmlBlocks(html);
        html = RXRemoveHtmlTags.Replace(html, " ");
        html = html.Trim();
        // Entities are replaced before decoding, so "&amp;" never survives as "&" in a word; an
        // entity of a letter or digit is decoded in place, so "M&uuml;ller" stays one word.
        html = RXRemoveHtmlEntities.Replace(html, m => char.IsLetterOrDigit(PathHelper.HtmlDecode(m.Value)[0]) ? PathHelper.HtmlDecode(m.Value) : " ");

        if (string.IsNullOrEmpty(html))
        {
            return Array.Empty<string>();
        }

        html = PathHelper.HtmlDecode(html);

        // Leading and trailing whitespace was trimmed before this split, so the pieces are the
        // words between runs of whitespace.
        var toSplitArray = RXRemoveMultipleWhiteSpaces.Split(html);

        if (toSplitArray.Length == 0 && !string.IsNullOrEmpty(html))
        {
            return new[] { html };
        }

        // A piece made only of trim characters, such as a lone "-", becomes an empty string and
        // stays in the result.
        return toSplitArray.Select(prepareWord).ToArray();
    }

    private static string removeCertainHtmlBlocks(string html)
    {
        if (string.IsNullOrEmpty(html))
        {
            return html;
        }

        html = removeHtmlBlock(html, "script");
        html = removeHtmlBlock(html, "style");

        return html;
    }

    private static string removeHtmlBlock(string html, string tagName)
    {
        // The lazy .*? ends each match at the first closing tag, and IgnoreCase makes
        // "<SCRIPT>...</script>" match too; every matched block is removed without leaving a
        // space.
        return Regex.Replace(html, string.Format("<{0}[^>]*>.*?</{0}[^>]*>", tagName), string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }

    private static string prepareWord(string singleWord)
    {
        // Strips quotes, basic punctuation and the listed whitespace from both ends only, e.g.
        // "\"Hallo!\"" becomes "Hallo", while inner characters such as the hyphen in "E-Mail"
        // stay.
        return singleWord.Trim(' ', '.', '-', ',', ';', '\t', '\r', '\n', '?', '!', '"', '\'', ':', '+');
    }
}
