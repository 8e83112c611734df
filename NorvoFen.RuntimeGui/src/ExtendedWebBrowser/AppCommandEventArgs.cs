/*
 * Parses a URI into a command name, taken from its local path, and a table of query parameters
 * that handlers read before setting Handled.
 */
using System;

using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeGui.ExtendedWebBrowser
{
    public class AppCommandEventArgs : EventArgs
    {
        public AppCommandEventArgs(Uri url)
        {
            Url = url;
            CommandName = url.LocalPath;
            CommandParameters = new StringStringDictionary();
            // Trimming '?' and '&' first lets "?a=1&b=2" split into just "a=1" and "b=2".
            string[] parameterItems = url.Query.Trim(new char[] { '?', '&' }).Split(new char[] { '&' });
            foreach (string item in parameterItems)
            {
                if (!string.IsNullOrEmpty(item) && item.Contains("="))
                {
                    string[] splitted = item.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                    // Items like "a=b=c" or "=x" are skipped, as are blank values; only the value
                    // is URL-decoded, so "n=a%20b" stores "a b".
                    if (splitted.Length == 2 && !string.IsNullOrWhiteSpace(splitted[1]))
                    {
                        CommandParameters[splitted[0]] = System.Web.HttpUtility.UrlDecode(splitted[1]);
                    }
                }
            }
        }
        public string CommandName
        {
            get;
            private set;
        }
        public StringStringDictionary CommandParameters
        {
            get;
            private set;
        }

        public Uri Url
        {
            get;
            private set;
        }
        public bool Handled
        {
            get;
            set;
        }
    }
}
