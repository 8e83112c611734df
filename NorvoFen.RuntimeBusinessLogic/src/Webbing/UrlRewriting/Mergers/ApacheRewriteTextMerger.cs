/*
 * Merges freshly generated Apache rewrite text into an existing file while keeping that file's
 * other lines. Both texts are split into line lists. From the existing file it strips every
 * ErrorDocument 404 line, every RewriteEngine On line and every line marked "# NorvoFen rule". It
 * then puts the new text's 404 line at the top and the new marked rules right after a fresh
 * RewriteEngine On. Only lines carrying that marker travel across, so custom rules in the
 * generated text are not carried over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Linq;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    class ApacheRewriteTextMerger : BaseRewriteTextMerger
    {
        protected override string DoMerge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
        {
            List<string> linesMergeInto = makeLines(fullFileContentToMergeInto);
            List<string> linesMergeFrom = makeLines(fullFileToMergeFrom);
            removeLines(linesMergeInto, "ErrorDocument 404", false);

            // The generated text must contain an ErrorDocument 404 line; otherwise findLine
            // returns -1 and the indexer throws.
            var error404Line = findLine(linesMergeFrom, "ErrorDocument 404", false);
            linesMergeInto.Insert(0, linesMergeFrom[error404Line]);
            removeLines(linesMergeInto, "RewriteEngine On", false);
            removeLines(linesMergeInto, "# NorvoFen rule", false);
            // Example: existing lines X, <IfModule mod_rewrite.c>, RewriteEngine On, an old marked
            // rule and </IfModule> become the new 404 line, X, the IfModule line, RewriteEngine
            // On, the new marked rules, then </IfModule>.
            var headLine = findLine(linesMergeInto, @"<IfModule\s+mod_rewrite\.c>", true);
            if (headLine >= 0)
            {
                linesMergeInto.Insert(headLine + 1, "RewriteEngine On");
                var addLines = getLines(linesMergeFrom, "# NorvoFen rule", false);
                linesMergeInto.InsertRange(headLine + 2, addLines);
            }
            else
            {
                // With no existing block a new one is appended; its RewriteEngine line still
                // contains "RewriteEngine On", so the next merge removes it like any other.
                linesMergeInto.Add("<IfModule mod_rewrite.c>");
                linesMergeInto.Add("RewriteEngine On # NorvoFen entry.");
                var addLines = getLines(linesMergeFrom, "# NorvoFen rule", false);
                linesMergeInto.AddRange(addLines);
                linesMergeInto.Add("</IfModule>");
            }

            return string.Join(Environment.NewLine, linesMergeInto);
        }



        /// <summary>
        /// Repeats the search from the top until no line matches, which removes every occurrence.
        /// </summary>
        static void removeLines(IList<string> lines, string find, bool regex)
        {
            while (true)
            {
                int pos = findLine(lines, find, regex);
                if (pos < 0 || pos >= lines.Count)
                {
                    break;
                }
                lines.RemoveAt(pos);
            }
        }


        static int findLine(IList<string> lines, string find, bool regex)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                // && binds tighter than ||, so this is a case-insensitive regex match when regex
                // is true and an ordinal substring test otherwise.
                if (regex && Regex.IsMatch(line, find, RegexOptions.IgnoreCase) || !regex && line.IndexOf(find, StringComparison.Ordinal) >= 0)
                {
                    return i;
                }
            }
            return -1;
        }

        static IEnumerable<string> getLines(IList<string> lines, string find, bool regex)
        {
            List<string> result = new List<string>();
            for (int i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                if (regex && Regex.IsMatch(line, find, RegexOptions.IgnoreCase) || !regex && line.IndexOf(find, StringComparison.Ordinal) >= 0)
                {
                    result.Add(line);
                }
            }
            return result;
        }


        static List<string> makeLines(string content)
        {
            // Blank content becomes one empty line. Splitting uses only Environment.NewLine, so
            // text with other line endings stays a single line.
            return (string.IsNullOrWhiteSpace(content) ? new string[] { string.Empty } : content.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)).ToList();
        }
    }
}
