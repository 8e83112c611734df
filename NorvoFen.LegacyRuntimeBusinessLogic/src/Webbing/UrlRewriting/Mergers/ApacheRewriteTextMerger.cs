/*
 * Merges freshly generated Apache rewrite text into an existing file's text, line by line. Both
 * texts are split on Environment.NewLine. From the existing lines, all ErrorDocument 404 lines,
 * RewriteEngine On lines and lines marked "# NorvoFen rule" are removed. The new text's first
 * ErrorDocument 404 line is put at the top, and RewriteEngine On plus every marked line of the new
 * text go right after the first <IfModule mod_rewrite.c> line, or into an appended block when
 * there is no such line. All other existing lines keep their order.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    internal class ApacheRewriteTextMerger : BaseRewriteTextMerger
    {
        protected override string DoMerge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
        {
            var linesA = makeLines(fullFileContentToMergeInto);
            var linesB = makeLines(fullFileToMergeFrom);

            // remove 404 error document entries
            removeLines(linesA, "ErrorDocument 404", false);
            // add the 404 error page thing
            var errorIndex = findLine(linesB, "ErrorDocument 404", false);
            linesA.Insert(0, linesB[errorIndex]);

            // remove RewriteEngine On
            removeLines(linesA, "RewriteEngine On", false);
            // remove the generated rules
            removeLines(linesA, "# NorvoFen rule", false);

            // find the rewrite module section.
            //	<IfModule mod_rewrite.c>
            var zetaStart = findLine(linesA, @"<IfModule\s+mod_rewrite\.c>", true);

            // Inserting at zetaStart + 1 and zetaStart + 2 puts the engine switch first inside the
            // section, followed by the generated rules in their original order.
            if (zetaStart >= 0)
            {
                // found start of section
                linesA.Insert(zetaStart + 1, "RewriteEngine On");
                var zoneLines = getLines(linesB, "# NorvoFen rule", false);
                linesA.InsertRange(zetaStart + 2, zoneLines);
            }
            else
            {
                // no start
                linesA.Add("<IfModule mod_rewrite.c>");
                linesA.Add("RewriteEngine On # NorvoFen entry.");
                var zoneLines = getLines(linesB, "# NorvoFen rule", false);
                linesA.AddRange(zoneLines);
                linesA.Add("</IfModule>");
            }

            return string.Join(Environment.NewLine, linesA);
        }

        private static void removeLines(IList<string> lines, string find, bool regex)
        {
            // Removes the first match, then searches again from the start until no line matches.
            while (true)
            {
                var idx = findLine(lines, find, regex);
                if (idx < 0 || idx >= lines.Count)
                    return;
                lines.RemoveAt(idx);
            }
        }

        private static int findLine(IList<string> lines, string find, bool regex)
        {
            for (var i = 0; i < lines.Count; ++i)
            {
                // Regex mode matches without regard to case; plain mode is a case-sensitive
                // ordinal substring test.
                if (regex && Regex.IsMatch(lines[i], find, RegexOptions.IgnoreCase)
                    ||
                    !regex && (lines[i].IndexOf(find, StringComparison.Ordinal) >= 0))
                {
                    return i;
                }
            }
            return -1;
        }

        private static IEnumerable<string> getLines(IList<string> lines, string find, bool regex)
        {
            var result = new List<string>();
            for (var i = 0; i < lines.Count; ++i)
            {
                if (regex && Regex.IsMatch(lines[i], find, RegexOptions.IgnoreCase)
                    ||
                    !regex && (lines[i].IndexOf(find, StringComparison.Ordinal) >= 0))
                {
                    result.Add(lines[i]);
                }
            }
            return result;
        }

        private static List<string> makeLines(string content)
        {
            // Blank content yields a single empty line, so the list is never empty; only the exact
            // Environment.NewLine sequence separates lines.
            return new List<string>(
                string.IsNullOrWhiteSpace(content)
                    ? new[] { string.Empty }
                    : content.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }
    }
}
