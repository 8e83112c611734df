using System;
using System.Collections.Generic;
namespace RalroVik.Helper
{
    public class UriSchemaActionObjectInfo
    {
        public string[] Parts { get; set; }

        public Tuple<string, string>[] Parameters { get; set; }

        public string Url { get; set; }


    }
    public static class UriSchemaActionObjectInfoExtensions
    {
        /// <summary>
        /// Returns def when obj or Parts is null or the index is out of range, so callers can probe
        /// optional segments without their own bounds checks.
        /// </summary>
        public static string GetPart(this UriSchemaActionObjectInfo obj, int index, string def = null)
        {
            if (obj?.Parts != null && index >= 0 && index < obj.Parts.Length)
                return obj.Parts[index];
            return def;
        }
    }
    /// <summary>
    /// Repräsentiert die URL-Schemata, die in NorvoFen unterstützt werden
    /// </summary>
    public static class UrlScheme
    {
        public const string Protocol = "NorvoFen17";
        public static string Scheme => "NorvoFen17://";
    }
    public static class UrlSchemeParserRaw
    {
        public static UriSchemaActionObjectInfo Parse(string url)
        {
            if (string.IsNullOrWhiteSpace(url) || !url.StartsWith(UrlScheme.Scheme))
                return null;
            url = url.Substring(UrlScheme.Scheme.Length);
            url = url.Trim('/');
            var parameters = new List<Tuple<string, string>>();
            var queryIndex = url.IndexOf('?');
            if (queryIndex >= 0)
            {
                var query = url.Substring(queryIndex + 1);
                url = url.Substring(0, queryIndex);
                foreach (var pair in query.Split('&'))
                {
                    // Split always yields at least one element, so every pair is kept: "a=b=c"
                    // stores ("a","b") and drops the rest, a bare "flag" stores ("flag","flag"),
                    // and an empty pair from "&&" stores ("","").
                    var keyValue = pair.Split('=');
                    if (keyValue.Length >= 2)
                        parameters.Add(new Tuple<string, string>(keyValue[0], keyValue[1]));
                    else if (keyValue.Length == 1)
                        parameters.Add(new Tuple<string, string>(keyValue[0], keyValue[0]));
                }
            }
            var parts = url.Split('/');
            if (parts.Length == 0)
                return null;
            return new UriSchemaActionObjectInfo
            {
                Parts = parts,
                Url = url,
                Parameters = parameters.ToArray()
            };
        }
    }
}
