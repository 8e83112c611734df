/*
 * Extracts the text inside the first URL "..." pattern of a message, returning null for blank text
 * or when there is no match.
 */
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public static partial class LinkCheckingIssueHelper
{
    /// <summary>
    /// A new Regex is built on every call. For example, 'bad URL "a/b" found' yields a/b, while
    /// "BadURL" does not match because of the word boundary.
    /// </summary>
    private static Regex ExternalUrlMessageRegex() => new("\\bURL\\s+\"(?<url>[^\"]+)\"", RegexOptions.CultureInvariant);

    public static string? ExtractExternalUrl(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        Match match = ExternalUrlMessageRegex().Match(text);
        if (!match.Success)
        {
            return null;
        }

        return match.Groups["url"].Value;
    }
}
