/*
 * Hides NorvoFen script tags in three notations behind GUID placeholders before HTML conversion
 * and restores them afterwards, as HtmlCleanupController does around its SGML round trip.
 * Originals are kept per instance, so protect and unprotect must use the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MoreLinq;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.FileContentProcessing
{
    public sealed class ZpScriptProtector
    {
        private sealed class FindInfo
        {
            public string QuickSubstring { get; set; }

            public string RegexPattern { get; set; }

            public string Replacement { get; set; }
        }

        /// <summary>
        /// Order matters: quoted "[$...$]" values are taken before bare [$...$]. An attribute value
        /// therefore keeps its quotes and gets a quoted GUID instead of a comment that would break
        /// the attribute.
        /// </summary>
        private static readonly FindInfo[] FindInfos =
        {
            new FindInfo { QuickSubstring = "<$", RegexPattern = @"<\$.*?\$>", Replacement = "<!-- PROTECTED: {key} -->" },
            new FindInfo { QuickSubstring = "\"[$", RegexPattern = @"""\[\$.*?\$\]""", Replacement = "\"{key}\"" },
            new FindInfo { QuickSubstring = "[$", RegexPattern = @"\[\$.*?\$\]", Replacement = "<!-- PROTECTED: {key} -->" }
        };

        private readonly Dictionary<string, string> _protects = new Dictionary<string, string>();

        public string ProtectScripts(string html)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return html;
            }

            FindInfos.ForEach(fi => html = doProtectScripts(html, fi));
            return html;
        }

        private string doProtectScripts(string html, FindInfo fi)
        {
            if (!html.Contains(fi.QuickSubstring))
            {
                return html;
            }

            foreach (Match match in Regex.Matches(
                html, fi.RegexPattern, RegexOptions.Singleline))
            {
                // Schutz-GUID generieren
                string guid = Guid.NewGuid().ToString("N");
                // For example, a <$x$> tag becomes "<!-- PROTECTED: " followed by 32 hex digits
                // and " -->", the form HtmlCompressor's preserve pattern matches.
                guid = fi.Replacement.Replace("{key}", guid);

                html = html.Replace(match.Value, guid);

                // remember
                _protects.Add(guid, match.Value);
            }

            return html;
        }

        public string UnprotectScripts(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Each saved key is swapped back by plain string replacement. Whitespace-only input
            // goes through this loop, unlike in ProtectScripts.
            html = _protects.Keys.Aggregate(html, (current, key) => current.Replace(key, _protects[key]));
            return html;
        }
    }
}
