/*
 * Static helpers that rewrite URL strings with plain text operations. They escape spaces, convert
 * the host to Punycode, check the scheme, cut off parameters, strip the scheme and read the host.
 * Most of them return an empty string rather than null for null input. AppendRandom adds an "rnd"
 * parameter holding the current tick count, and RemoveRandom strips such parameters again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBase.Sys;

public static class ProducerUrlHelper
{
    public static string EscapeBlanks(string text)
    {
        return string.IsNullOrEmpty(text) ? text ?? string.Empty : text.Replace(" ", "%20");
    }

    public static string MakePunycodeUrl(string url)
    {
        if (string.IsNullOrEmpty(url)) return string.Empty;
        var index = url.StartsWith("http://") || url.StartsWith("https://")
                        ? url.IndexOf("://", StringComparison.Ordinal) + "://".Length
                        : 0;
        var pos = url.IndexOf('/', index);
        if (pos <= index) pos = url.Length;
        var domain = url.Substring(index, pos - index);
        domain = new IdnMapping().GetAscii(domain);
        return url[..index] + domain + url[pos..];
    }

    public static bool IsValidUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return false;
        url = url.Trim();
        if (url.StartsWith("http://") || url.StartsWith("https://"))
        {
            url = url.Replace("http://", string.Empty);
            url = url.Replace("https://", string.Empty);
            url = url.Trim('.');
            return url.Length > 0 && CountOccurrences(url, '.') >= 1;
        }

        return false;
    }

    private static int CountOccurrences(string haystack, char needle)
    {
        return string.IsNullOrEmpty(haystack)
                   ? 0
                   : haystack.Count(t => t == needle);
    }

    /// <summary>
    /// A '?' at position 0 does not count as a query start, so such a string comes back unchanged.
    /// </summary>
    public static string RemoveParameters(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return string.Empty;
        var index = url.IndexOf('?');
        return index <= 0
                   ? url
                   : url[..index];
    }

    public static string AppendRandom(string url)
    {
        return string.IsNullOrWhiteSpace(url)
                   ? string.Empty
                   : new QueryString(url).SetParameter("rnd", DateTime.Now.Ticks).AllUrl;
    }

    public static string AppendParameter(string url, string paramName, string paramValue)
    {
        return string.IsNullOrWhiteSpace(url)
                   ? string.Empty
                   : new QueryString(url).SetParameter(paramName, paramValue).AllUrl;
    }

    public static string EnsureProtocol(string url)
    {
        if (string.IsNullOrEmpty(url) || url.Trim().StartsWith("http://") || url.Trim().StartsWith("https://"))
            return url?.Trim() ?? string.Empty;
        return "http://" + url.Trim();
    }

    public static string RemoveProtocol(string url)
    {
        if (string.IsNullOrEmpty(url)) return string.Empty;
        url = url.Trim();
        if (url.Contains("://") && !url.EndsWith("://"))
            return url[(url.IndexOf("://", StringComparison.Ordinal) + "://".Length)..];
        return url.StartsWith("mailto:") && !url.EndsWith("mailto:") ? url["mailto:".Length..] : url;
    }

    public static string RemoveRandom(string content)
    {
        // The regex strips every "?rnd=" or "&rnd=" with its digits, anywhere in the content;
        // a "?" is kept when further parameters follow.
        if (content?.Contains("rnd=") == true)
            content = Regex.Replace(Regex.Replace(content, @"\?rnd=[0-9]*&", "?"), "[?&]rnd=[0-9]*", string.Empty);
        return content ?? string.Empty;
    }

    /// <summary>
    /// EnsureProtocol lets a bare host such as "example.com/x" parse as an absolute Uri, giving
    /// "example.com".
    /// </summary>
    public static string GetDomainName(string url)
    {
        var uri = new Uri(EnsureProtocol(url));
        return uri.Host;
    }
}
