/*
 * Replaces plain typing characters in the text of an HTML fragment with German typographic forms
 * and returns the inner HTML of the parsed body. Texturize parses the text with AngleSharp and
 * walks all nodes in document order. It ignores everything before the body element and every node
 * in or under a NoTexturizeTags element, and rewrites each remaining node value through
 * processOneNode. Only an empty language or "de" is processed; other languages get the text back
 * unchanged.
 */
using System;
using System.Linq;
using System.Net;
using System.Web;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Texturizing;

public static class Texturizer
{
    /// <summary>
    /// Content of these elements is left as written; both the node itself and all of its ancestors
    /// are checked.
    /// </summary>
    private static readonly string[] NoTexturizeTags = new string[]
    {
        "pre", "code", "kbd", "style", "script", "tt"
    };

    #region Texturize

    private const string OpeningDoubleQuote = "&bdquo;";
    private const string ClosingDoubleQuote = "&ldquo;";
    private const string Apostrophe = "&apos;";
    private const string OpeningSingleQuote = "&sbquo;";
    private const string ClosingSingleQuote = "&lsquo;";
    private const string EmDash = "&mdash;";
    private const string EnDash = "&ndash;";
    private const string Ellipsis = "&hellip;";
    private const string Multiply = "&times;";

    public static string Texturize(string text, string language2)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return text;
        }

        // An empty or null language counts as German.
        if (!string.IsNullOrEmpty(language2) && !language2.EqualsNoCase("de"))
        {
            // Es scheint, dass in ZC nichts anderes als DE funktioniert!
            return text;
        }

        var parser = new HtmlParser();
        var doc = parser.ParseDocument(text);

        var enu = doc.CreateNodeIterator(doc, FilterSettings.All);

        var bodyAppeared = false;
        while (true)
        {
            var node = enu.Next();

            if (node is null)
            {
                break;
            }

            // Nodes are skipped until the body element is reached, so head content is never
            // changed; after that bodyAppeared stays true.
            if (!bodyAppeared)
            {
                // Es lohnt sich nur im body-Bereich zu ersetzen, nicht im Head!
                // Sonst funktioniert die CloudServiceFavIconMeta-Anzeige nicht.
                if (!node.NodeName.EqualsNoCase("body"))
                {
                    continue;
                }
            }

            if (NoTexturizeTags.Contains(node.NodeName.ToLower()) || isInsideNoTexturizeTag(node))
            {
                continue;
            }

            bodyAppeared = true;

            // Elements have no node value, so only text and comment nodes are rewritten.
            var origNodeValue = node.NodeValue;
            if (string.IsNullOrEmpty(origNodeValue))
            {
                continue;
            }

            var resultingTextNodeContent = processOneNode(origNodeValue);

            // The node is written back only when a replacement actually changed its text.
            if (resultingTextNodeContent != origNodeValue)
            {
                node.NodeValue = resultingTextNodeContent;
            }
        }

        // The HTML parser always builds a body, so First() finds one; anything the input had
        // outside the body is not part of the result.
        var bodyOfResult = doc.DocumentElement.GetElementsByTagName("body").First().InnerHtml;

        return bodyOfResult;
    }

    /// <summary>
    /// Walks up the parent elements to the root, so text at any depth inside, e.g., a pre block is
    /// skipped.
    /// </summary>
    private static bool isInsideNoTexturizeTag(INode node)
    {
        for (var parent = node.ParentElement; parent is not null; parent = parent.ParentElement)
        {
            if (NoTexturizeTags.Contains(parent.NodeName.ToLower()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the replacements as entity names in this order, then decodes them into characters.
    /// For example, 'Er sagte "Hallo" - 3x4...' becomes 'Er sagte „Hallo“ – 3×4…'. A quote is
    /// opening after start or whitespace and closing after a word character. A single quote between
    /// two word characters becomes a plain apostrophe, and "x" turns into × only between digits.
    /// </summary>
    private static string processOneNode(string content)
    {
        return WebUtility.HtmlDecode(
            Regex.Replace(
            Regex.Replace(
            Regex.Replace(
            Regex.Replace(
            Regex.Replace(
            Regex.Replace(
            Regex.Replace(
            Regex.Replace(
                content, "(^|\\s+)-(\\s+|$)", "$1&ndash;$2", RegexOptions.Singleline),
                "(^|\\b)\\.\\.\\.(\\b|$)", "$1&hellip;$2", RegexOptions.Singleline),
                "(^|\\s+)\"(\\w+)", "$1&bdquo;$2", RegexOptions.Singleline),
                "(\\w+)\"(\\s+|$|[\\?!.,;])", "$1&ldquo;$2", RegexOptions.Singleline),
                "(^|\\s+)'(\\w+)", "$1&sbquo;$2", RegexOptions.Singleline),
                "(\\w+)'(\\s+|$|[\\?!.,;])", "$1&lsquo;$2", RegexOptions.Singleline),
                "(\\w+)'(\\w+)", "$1&apos;$2", RegexOptions.Singleline),
                "(\\d+)x(\\d+)", "$1&times;$2", RegexOptions.Singleline));
    }
    #endregion
}
