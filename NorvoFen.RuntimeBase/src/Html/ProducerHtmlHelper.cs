namespace NorvoFen.RuntimeBase.Html;

using System.Text.RegularExpressions;

/// <summary>
/// Small checks and conversions on HTML fragments (article texts) that the HTML cleanup and the
/// page scripts use.
/// </summary>
public static class ProducerHtmlHelper
{
    private static readonly Regex CommentRegex = new("<!--.*?-->", RegexOptions.Singleline | RegexOptions.Compiled);

    private static readonly Regex TagRegex = new("<[^>]*>", RegexOptions.Singleline | RegexOptions.Compiled);

    // Elements that show something without holding any text.
    private static readonly Regex ContentElementRegex = new(@"<\s*(img|iframe|object|embed|video|audio|canvas|svg|input|select|textarea|button|hr|table)\b",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    private static readonly Regex BlockElementRegex = new(@"<\s*(p|div|h[1-6]|ul|ol|li|dl|table|blockquote|pre|address|form|hr|section|article|header|footer|nav|aside|figure|fieldset|main)\b",
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    /// <summary>
    /// True when the fragment shows nothing: no text but white space and &amp;nbsp; once tags and
    /// comments are removed, and no image, embedded object, form field, rule or table.
    /// </summary>
    public static bool IsHtmlEmpty(string html)
    {
        if (string.IsNullOrWhiteSpace(html))
        {
            return true;
        }

        var withoutComments = CommentRegex.Replace(html, string.Empty);
        if (ContentElementRegex.IsMatch(withoutComments))
        {
            return false;
        }

        var text = TagRegex.Replace(withoutComments, string.Empty)
            .Replace("&nbsp;", string.Empty)
            .Replace("&#160;", string.Empty)
            .Replace("\u00A0", string.Empty);
        return string.IsNullOrWhiteSpace(text);
    }

    /// <summary>
    /// True when the fragment opens a block-level element (paragraph, division, heading, list,
    /// table, …), so it needs no enclosing paragraph.
    /// </summary>
    public static bool ContainsHtmlBlockElement(string html) =>
        !string.IsNullOrEmpty(html) && BlockElementRegex.IsMatch(CommentRegex.Replace(html, string.Empty));

    /// <summary>
    /// Writes the German umlauts and the sharp s as named HTML entities.
    /// </summary>
    public static string HtmlEncodeGermanUmlauts(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        return text
            .Replace("ä", "&auml;").Replace("ö", "&ouml;").Replace("ü", "&uuml;")
            .Replace("Ä", "&Auml;").Replace("Ö", "&Ouml;").Replace("Ü", "&Uuml;")
            .Replace("ß", "&szlig;");
    }
}
