/*
 * Splits a URL at '?' and '#' to remove, read or replace its query string while keeping any
 * fragment. Each method first trims whitespace and stray '?' or '&' from both ends.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

public static class QueryStringHelper
{
    /// <summary>
    /// Example: "a?b=1#top" gives "a#top".
    /// </summary>
    public static string RemoveQueryString(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return string.Empty;
        url = url.Trim().Trim('?', '&').Trim();
        var posQm = url.IndexOf('?');
        if (posQm < 0)
            return url;

        var posMark = url.IndexOf('#');
        return posMark > posQm
                   ? url[..posQm] + url[posMark..]
                   : url[..posQm];
    }


    /// <summary>
    /// Returns the text between the first '?' and the next '#', for example "b=1" from "a?b=1#top".
    /// </summary>
    public static string ExtractQueryString(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
            return string.Empty;
        url = url.Trim().Trim('?', '&').Trim();
        var posQm = url.IndexOf('?');
        if (posQm < 0 || posQm == url.Length - 1)
            return string.Empty;

        var result = url[(posQm + 1)..];
        var posMark = result.IndexOf('#');
        return posMark >= 0
                   ? result[..posMark]
                   : result;
    }

    /// <summary>
    /// RemoveQueryString runs first, then the fragment is set aside and appended again: "a?x=1#top"
    /// with "b=2" gives "a?b=2#top", and "a" with a null query gives "a".
    /// </summary>
    public static string CheckSetQueryString(string url, string queryString)
    {
        if (string.IsNullOrWhiteSpace(url))
            return string.Empty;
        url = RemoveQueryString(url);
        url = url.Trim().Trim('?', '&').Trim();
        var posMark = url.IndexOf('#');
        var mark = posMark >= 0
                       ? url[posMark..]
                       : string.Empty;
        url = posMark > 0
                  ? url[..posMark]
                  : url;
        queryString = queryString?.Trim().Trim('?', '&').Trim();
        return (url + "?" + queryString + mark).TrimEnd('?', '&', '#');
    }
}
