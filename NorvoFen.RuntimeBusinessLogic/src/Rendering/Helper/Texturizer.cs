using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Helper
{
  // Idee von WordPress texturize (wp-includes/formatting.php), um Anführungszeichen zu ersetzen.
  public static class Texturizer
  {
    /// <summary>
    /// Tag names are compared in lower case. Only a node whose own name is in this list is skipped.
    /// </summary>
    private static readonly string[] NoTexturizeTags = { "pre", "code", "kbd", "style", "script", "tt" };

    // „U+201E double low-9 quotation mark‟, used in the open versions of quotes
    private const string OpeningDoubleQuote = "&bdquo;";
    // „U+201C left double quotation mark‟, used in the close versions of quotes
    private const string ClosingDoubleQuote = "&ldquo;";
    // „U+0027 apostrophe‟
    private const string Apostrophe = "&apos;";
    // „U+201A single low-9 quotation mark‟
    private const string OpeningSingleQuote = "&sbquo;";
    // „U+2018 left single quotation mark‟
    private const string ClosingSingleQuote = "&lsquo;";
    // „U+2014 em dash‟
    private const string EmDash = "&mdash;";
    // „U+2013 en dash‟
    private const string EnDash = "&ndash;";
    // „U+2026 horizontal ellipsis‟
    private const string Ellipsis = "&hellip;";


    /// <summary>
    /// Null or whitespace input is returned unchanged. Otherwise the result is the body's inner
    /// HTML, so any head content is dropped.
    /// </summary>
    public static string Texturize(string text)
    {
      if (string.IsNullOrWhiteSpace(text))
        return text;

      var parser = new HtmlParser();
      var document = parser.ParseDocument(text);
      var itr = document.CreateNodeIterator(document);

      INode node;
      bool inBodyTag = false;
      while ((node = itr.Next()) != null)
      {
        // Nodes are skipped until the body element is reached. From then on every node is
        // processed.
        if ((!inBodyTag && !node.NodeName.EqualsNoCase("body")) || NoTexturizeTags.Contains(node.NodeName.ToLower())) continue;
        inBodyTag = true;

        var value = node.NodeValue;
        // Element nodes have no NodeValue, so only text-like nodes get through here.
        if (string.IsNullOrEmpty(value)) continue;
        var valueNew = processOneNode(value);
        if (valueNew != value)
          node.NodeValue = valueNew;
      }

      var body = document.DocumentElement.GetElementsByTagName("body").First();
      return body.InnerHtml;
    }


    private static string processOneNode(string content)
    {
      var newContent = content;

      // &mdash;
      newContent = Regex.Replace(newContent, "(^|\\s+)-(\\s+|$)", "$1" + EmDash + "$2", RegexOptions.Singleline);

      // &hellip;
      newContent = Regex.Replace(newContent, "(^|\\b)\\.\\.\\.(\\b|$)", "$1" + Ellipsis + "$2", RegexOptions.Singleline);

      // Quotes
      {
        // Opening quotes need whitespace or the start before them and a word character after.
        // Closing quotes need a word character before them.
        newContent = Regex.Replace(newContent, @"(^|\s+)""(\w+)", "$1" + OpeningDoubleQuote + "$2", RegexOptions.Singleline);
        newContent = Regex.Replace(newContent, @"(\w+)""(\s+|$|[!.,;])", "$1" + ClosingDoubleQuote + "$2", RegexOptions.Singleline);

        newContent = Regex.Replace(newContent, @"(^|\s+)'(\w+)", "$1" + OpeningSingleQuote + "$2", RegexOptions.Singleline);
        newContent = Regex.Replace(newContent, @"(\w+)'(\s+|$)", "$1" + ClosingSingleQuote + "$2", RegexOptions.Singleline);
      }

      {
        // The entities are decoded to real characters, because NodeValue is plain text and would
        // otherwise be escaped again on output.
        var newContent2 = WebUtility.HtmlDecode(newContent);
        content = newContent2;
      }

      return content;
    }
  }
}
