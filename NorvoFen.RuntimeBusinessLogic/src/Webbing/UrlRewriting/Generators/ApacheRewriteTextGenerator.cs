/*
 * Produces the Apache rewrite text. It writes an ErrorDocument 404 line, then an IfModule
 * mod_rewrite.c block with RewriteEngine On, any verbatim rules from two project attributes, and
 * one numbered RewriteRule per distinct redirect. DoGetFullRewriteText drives the build and shares
 * one StringBuilder and one set of seen hashes with its helpers, so repeats are dropped across the
 * whole input. Rule numbers count only the rules actually written. Each rule line ends with a
 * marker comment that ApacheRewriteTextMerger later searches for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Generators
{
    internal sealed class ApacheRewriteTextGenerator : BaseRewriteTextGenerator
    {
        public ApacheRewriteTextGenerator(WebProject project, WebPage scopePage, Layout layout)
            : base(project, scopePage, layout)
        {
        }



        /// <summary>
        /// Both markers start with #, so Apache reads them as comment lines and they do not change
        /// server behaviour where they appear in a file.
        /// </summary>
        public override string StartMagic
        {
            get { return "# {{ZPRWMODSTART}} NorvoFen Rewrite start."; }
        }

        public override string EndMagic
        {
            get { return "# {{ZPRWMODEND}} NorvoFen Rewrite end."; }
        }

        protected override string DoGetFullRewriteText(IEnumerable<RawRewriteInfo> infos)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // A null 404 URL becomes an empty string, so the ErrorDocument line is always emitted;
            // ApacheRewriteTextMerger indexes the generated text's ErrorDocument 404 line without
            // checking that it was found.
            sb.AppendLine($"ErrorDocument 404 {MakeFullUrlWithoutServer(Get404Url() ?? string.Empty)}");
            sb.AppendLine();
            sb.AppendLine("<IfModule mod_rewrite.c>");
            sb.AppendLine();
            sb.AppendLine("RewriteEngine On");


            HashSet<int> processed = new HashSet<int>();

            // Custom rules come right after RewriteEngine On and before all generated rules.
            doAppendCustomRule(sb);

            // Numbering advances only when a rule is written. Example: infos (a→a), (b→c), (b→c),
            // (d→e) give rule 1 for b→c and rule 2 for d→e, while the self-redirect and the repeat
            // are skipped.
            int index = 0;
            foreach (var info in infos)
            {
                var added = doAppendOneRule(sb, info, index, processed);
                if (added)
                {
                    index++;
                }
            }


            sb.AppendLine("</IfModule>");

            return sb.ToString();
        }

        #region Helpers.

        /// <summary>
        /// Appends the trimmed value of each attribute as it stands, with the internal rules after
        /// the others; null or blank values add nothing.
        /// </summary>
        private void doAppendCustomRule(StringBuilder sb)
        {
            string[] customUrlRewriteAttributeNames =new []
            {
                "rewrite-additional-rules",
                "rewrite-additional-rules-internal"
            };
            
            foreach(var atName in customUrlRewriteAttributeNames)
            {
                var additional = GetAttribute(atName);
                if (additional != null)
                {
                    additional = additional.Trim();
                }
                if (!string.IsNullOrEmpty(additional))
                {
                    sb.AppendLine(additional);
                }
            }
        }

        private bool doAppendOneRule(StringBuilder sb, RawRewriteInfo info, int index, ICollection<int> processed)
        {
            if (info.UrlFrom != info.UrlTo)
            {
                // Repeats are recognised by the hash of UrlFrom and UrlTo joined together, kept in
                // the caller's set for the whole run.
                var infoHash = (info.UrlFrom + info.UrlTo).GetHashCode();
                if (!processed.Contains(infoHash))
                {
                    // Each rule ends with "# NorvoFen rule n." which the merger uses to find and
                    // replace generated rules.
                    sb.AppendLine($"RewriteRule ^{EscapeUrlForRegex(ZspPathHelper.SetForwardSlashBegin(info.UrlFrom, false))}$ {MakeFullUrl(info.UrlTo)} [R={makeRedirectType(info.HttpCode)}] # NorvoFen rule {index + 1}.");
                    processed.Add(infoHash);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only 301 and 302 map to an R flag; any other code throws, and this aborts
        /// DoGetFullRewriteText for the whole text.
        /// </summary>
        private static string makeRedirectType(int httpCode)
        {
            string result;
            switch (httpCode)
            {
                case 301:
                    result = "301";
                    break;
                case 302:
                    result = "302";
                    break;
                default: throw new ArgumentOutOfRangeException("httpCode");
            }
            return result;
        }

        #endregion
    }
}
