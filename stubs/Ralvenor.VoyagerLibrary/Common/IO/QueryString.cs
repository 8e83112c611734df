// Stand-in for the maker's Ralvenor.VoyagerLibrary: reads and changes the query string parameters of a URL.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web;

    public class QueryString
    {
        private readonly string _baseUrl;
        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        /// <summary>Splits "page.html?a=1&amp;b=2" into the URL before "?" and its parameters.</summary>
        public QueryString(string url)
        {
            url = url ?? string.Empty;
            var question = url.IndexOf('?');
            _baseUrl = question < 0 ? url : url.Substring(0, question);
            if (question < 0) return;
            foreach (var pair in url.Substring(question + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                _parameters.Add(equals < 0
                    ? new KeyValuePair<string, string>(HttpUtility.UrlDecode(pair), string.Empty)
                    : new KeyValuePair<string, string>(HttpUtility.UrlDecode(pair.Substring(0, equals)), HttpUtility.UrlDecode(pair.Substring(equals + 1))));
            }
        }

        /// <summary>Sets the parameter (replacing one of the same name, else adding it at the end).</summary>
        public QueryString SetParameter(string name, object value)
        {
            var text = value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
            var index = _parameters.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            if (index >= 0) _parameters[index] = new KeyValuePair<string, string>(name, text);
            else _parameters.Add(new KeyValuePair<string, string>(name, text));
            return this;
        }

        /// <summary>The URL with its parameters.</summary>
        public string AllUrl => _parameters.Count == 0
            ? _baseUrl
            : _baseUrl + "?" + string.Join("&", _parameters.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));

        public override string ToString() => AllUrl;

        /// <summary>Appends the query ("a=1&amp;b=2", with or without "?") to the URL, with "?" or "&amp;" as needed.</summary>
        public static string Combine(string url, string query)
        {
            query = (query ?? string.Empty).TrimStart('?', '&');
            if (query.Length == 0) return url;
            url = url ?? string.Empty;
            return url + (url.IndexOf('?') < 0 ? "?" : url.EndsWith("?") || url.EndsWith("&") ? string.Empty : "&") + query;
        }
    }
}
