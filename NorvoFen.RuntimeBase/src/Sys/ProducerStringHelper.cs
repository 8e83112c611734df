/*
 * Gathers static string helpers for base64 decoding, a hash that is the same in every run, ROT13,
 * reducing HTML to plain text, turning names into valid object IDs, file names and folder names,
 * and formatting URLs and paths. The HTML path runs from MakePureTextFromHtmlForExcerpts through
 * ExtractHtmlBodyFast, StripHtmlTags (which asks GetHtmlTag about each tag and ends with
 * stripIllegalCode), StripHtmlEntities and a whitespace collapse. MakeValidFileName and
 * MakeValidFolderName share makeValidFileName, which uses RemoveDiacritics, isValidFileNameChar
 * and isValidUrlChar. MakeValidObjectID and IsValidFileName also use isValidFileNameChar. The
 * static fields are constants or readonly strings, so no mutable state is shared and calls may
 * come in any order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Tools.Text;
using System.Collections;
using NorvoFen.RuntimeBase.Collections;
using ZetaShortPaths;


namespace NorvoFen.RuntimeBase.Sys
{
    public static class ProducerStringHelper
    {
        /// <summary>
        /// Matches each run of characters other than word characters, braces, hyphen and dollar;
        /// MakeValidObjectID swaps every such run for one replacement string.
        /// </summary>
        private const string InvalidObjectIDPattern = @"[^\{\}\-\w\$]+";
        /// <summary>
        /// Anchored at both ends, so every character of the ID has to fall inside the character
        /// class.
        /// </summary>
        private const string ValidObjectIDPattern = @"^[\w-\}\{\$]+$";
        /// <summary>
        /// Default target length for GetShortenedPath.
        /// </summary>
        private const int DefaultShortenedLength = 80;

        /// <summary>
        /// Windows shell API that writes a shortened form of szPath, at most cchMax characters,
        /// into pszOut; only the alternative branch of GetShortenedPath calls it, and shlwapi.dll
        /// exists only on Windows.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        private static extern bool PathCompactPathEx(
            [Out] StringBuilder pszOut,
             string szPath,
             int cchMax,
             int dwFlags);

        /// <summary>
        /// Returns null instead of throwing when the input is null, blank or not valid base64;
        /// surrounding whitespace is trimmed first.
        /// </summary>
        public static byte[]? SafeConvertBase64StringToByteArray(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return null;
            }

            input = input.Trim();

            try
            {
                // Every 4 input characters decode to at most 3 bytes, and the extra group covers
                // lengths that are not a multiple of 4; for "QUJD" (length 4) the buffer is
                // (1+1)*3 = 6 bytes, 3 are written and only those 3 are copied out.
                Span<byte> buffer = new byte[(input.Length / 4 + 1) * 3]; // Max possible decode size

                // TryFromBase64String reports bad characters or a short buffer by returning false,
                // so the catch below is only a last net.
                if (Convert.TryFromBase64String(input, buffer, out int bytesWritten))
                {
                    return buffer.Slice(0, bytesWritten).ToArray();
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike string.GetHashCode, which .NET Core randomizes per process, this value depends
        /// only on the characters and can be stored or compared across runs; null and empty both
        /// give 0.
        /// </summary>
        public static int ComputeStableHashCode(string? str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }

            // unchecked lets the multiply wrap on long strings instead of throwing. Trace for
            // "ab": 23*31+97 = 810, then 810*31+98 = 25208.
            unchecked
            {
                int hash = 23;
                foreach (char c in str!)
                {
                    hash = hash * 31 + c;
                }

                return hash;
            }
        }

        /// <summary>
        /// Uses the Name of a DisplayAttribute on the enum member when one is present; with no
        /// attribute or a null Name it falls back to the member's ToString text.
        /// </summary>
        public static string GetEnumDisplayName(Enum enumValue)
        {
            DisplayAttribute? displayAttribute = enumValue.GetAttribute<DisplayAttribute>();

            return displayAttribute?.Name ?? enumValue.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Drops every character for which char.IsWhiteSpace is true, tabs and line breaks
        /// included; null and empty come back unchanged.
        /// </summary>
        public static string? RemoveWhitespace(this string? input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            return new string((input.ToCharArray()
                .Where(c => !char.IsWhiteSpace(c))
                .ToArray()));
        }
        // Häufigster missbrauch von Rot13: weil eigentlich "verschl", den solle man "entschl". 
        // Funktioniert zwar, aber warum, wenn es auch besser geht? :)
        public static string Rot13Entschluesseln(string input)
        {
            // ROT13 is its own inverse because 13+13 = 26, so decoding simply encodes again.
            return Rot13Verschluesseln(input);
        }

        /// <summary>
        /// A null input gives an empty string, not null.
        /// </summary>
        public static string Rot13Verschluesseln(string input)
        {
            StringBuilder sb = new StringBuilder();
            if (input != null)
            {
                foreach (char c in input)
                {
                    // Only ASCII letters rotate; umlauts, digits and all other characters are
                    // copied unchanged. Trace for 'x' (120): 120+13-97 = 36, 36 % 26 = 10, 10+97 =
                    // 107, which is 'k'.
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z'))
                    {
                        // Bestimme ob es Groß- oder Kleinbuchstabe ist.
                        char firstChar = char.IsUpper(c) ? 'A' : 'a';

                        // Addiere 13.
                        // Prüfe ob durch die Addition von 13 das Ende des Alphabets (also z oder Z) erreicht wird.
                        // Falls ja ziehe 26 ab, um den Buchstaben am Anfang des Alphabets zu kriegen.
                        sb.Append((char)((c + 13 - firstChar) % 26 + firstChar));
                    }
                    else
                    {
                        // c ist nicht zwischen a bis z oder A bis Z
                        sb.Append(c);
                    }
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Removes trailing whitespace, then keeps cutting off the word wherever it ends the text,
        /// trimming again after each cut. "foo bar bar " with "bar" gives "foo bar bar", then "foo
        /// bar", then "foo". The comparison is ordinal and case-sensitive, and an empty word leaves
        /// only the first TrimEnd.
        /// </summary>
        public static string? TrimEndWord(string? text, string word)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            text = text.TrimEnd();

            while (!string.IsNullOrEmpty(word) && word.Length > 0 && text.Length >= word.Length &&
                   text.Substring(text.Length - word.Length) == word)
            {
                text = text.Substring(0, text.Length - word.Length)
                            .TrimEnd();
            }

            return text;
        }

        /// <summary>
        /// Only null and empty are skipped; a line of spaces is still appended.
        /// </summary>
        public static void AppendLineIfNonEmpty(this StringBuilder sb, string line)
        {
            if (!string.IsNullOrEmpty(line))
            {
                sb.AppendLine(line);
            }
        }

        /// <summary>
        /// Path.GetInvalidFileNameChars differs between operating systems, so the set of forbidden
        /// characters depends on the host; it is escaped here so it can sit inside a regex
        /// character class.
        /// </summary>
        private static readonly string InvalidPathChars = StringHelper.EscapeRXPattern(new string(Path.GetInvalidFileNameChars())) ?? string.Empty;
        /// <summary>
        /// This is a string.Format template: {{ and }} turn into literal braces, and {0} is the
        /// slot where extra allowed characters are inserted. Those extras are not escaped, so a
        /// caller has to escape regex-special characters such as ']' or '\' themselves.
        /// </summary>
        private static string RawValidFileNameCharactersGroup => @"(?:[\w%$\{{\}}\-\.\+!\\\(\),{0}]|[^" + InvalidPathChars + "])";

        /// <summary>
        /// The same group with nothing inserted into the {0} slot.
        /// </summary>
        public static string ValidFileNameCharactersGroup => string.Format(RawValidFileNameCharactersGroup, string.Empty);

        public static string GetValidFileNameCharactersGroup(string additional) => string.Format(RawValidFileNameCharactersGroup, additional);

        /// <summary>
        /// Not passed through string.Format, so its braces are single. It matches one character
        /// that is outside the allowed set or that the OS forbids in file names.
        /// </summary>
        public static string InvalidFileNameCharactersGroup => @"(?:[^\w%$\{\}\-\.\+!\\\(\),]|[" + InvalidPathChars + "])";

        /// <summary>
        /// Returns null unchanged instead of throwing the way string.Trim would on a null receiver.
        /// </summary>
        public static string? TrimIntelligent(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return text.Trim();
            }

            return text;
        }
        /// <summary>
        /// Only null and empty count as empty; a whitespace-only string is returned as it is.
        /// </summary>
        public static string DefaultIfEmpty(this string s, string def)
        {
            if (!string.IsNullOrEmpty(s))
            {
                return s;
            }
            return def;
        }

        /// <summary>
        /// Only the Environment.NewLine sequence is replaced, so on Windows a lone "\n" stays. Each
        /// double-space pass halves the runs: four spaces end as one, but five end as two.
        /// </summary>
        public static string? MakeSingleLine(this string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = text.Replace(Environment.NewLine, " ").Replace("  ", " ").Replace("  ", " ").Trim();
            }

            return text;
        }
        /// <summary>
        /// Regex.Escape turns * into \* and ? into \?, which the two Replace calls then map to ".*"
        /// and "."; the result is anchored, so "*.txt" becomes "^.*\.txt$". A null pattern becomes
        /// "^$", which only matches an empty string.
        /// </summary>
        public static string ConvertWildcardToRegex(string pattern)
        {
            if (pattern == null)
            {
                pattern = string.Empty;
            }
            return "^" + Regex.Escape(pattern).
            Replace("\\*", ".*").
            Replace("\\?", ".") + "$";
        }
        /// <summary>
        /// The two colon-wrapped tokens hold ? and * while the pattern goes through
        /// EscapeRXPattern, and are then turned into "." and the lazy "(?:.*?)"; '#' becomes a
        /// digit class. The result is not anchored, unlike ConvertWildcardToRegex.
        /// </summary>
        public static string? ConvertDosWildcardsToRegex(this string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return pattern;
            }

            pattern = pattern.Replace("?", ":d7d9f52ead4f11db96df005056c00008:");
            pattern = pattern.Replace("*", ":ef2730d1ad4f11db96df005056c00008:");

            pattern = StringHelper.EscapeRXPattern(pattern) ?? string.Empty;
            pattern = pattern.Replace(":d7d9f52ead4f11db96df005056c00008:", ".");
            pattern = pattern.Replace("#", "[0-9]");
            pattern = pattern.Replace(":ef2730d1ad4f11db96df005056c00008:", "(?:.*?)");
            return pattern;
        }

        /// <summary>
        /// Group 0, the whole match, is included; optional groups that did not take part are left
        /// out, and a null or failed match gives an empty list, never null.
        /// </summary>
        public static List<Group> GetEffectiveMatchGroups(this Match? match)
        {
            List<Group> result = new List<Group>();
            if (match != null && match.Success)
            {
                result.AddRange(match.Groups.Cast<Group>().Where(group => group.Success));
            }

            return result;
        }

        /// <summary>
        /// Uses the current culture's short date and short time formats; dates rejected by
        /// DateTimeHelper.IsDateValid give null.
        /// </summary>
        public static string? FormatDateAndTime(DateTime value)
        {
            if (!DateTimeHelper.IsDateValid(value))
            {
                return null;
            }
            return value.ToShortDateString() + " " + value.ToShortTimeString();
        }

        /// <summary>
        /// The additional characters are first replaced by '_', a word character, so they pass the
        /// pattern; IsValidObjectID("a.b", '.') checks "a_b" and returns true. Null and empty
        /// return false.
        /// </summary>
        public static bool IsValidObjectID(string? objectID, params char[] additionalValidChars)
        {
            if (string.IsNullOrEmpty(objectID))
            {
                return false;
            }

            if (additionalValidChars.Any())
            {
                objectID = additionalValidChars.Aggregate(objectID, (current, c) => current.Replace(c, '_'));
            }

            return Regex.IsMatch(objectID, ValidObjectIDPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// The order matters: the body is cut out first so head text does not survive, tags are
        /// removed next, then entities become spaces. Null comes back as null, and whitespace-only
        /// input gives an empty string.
        /// </summary>
        public static string MakePureTextFromHtmlForExcerpts(string? html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html!;
            }

            if (string.IsNullOrWhiteSpace(html))
            {
                return html.Trim();
            }

            html = ExtractHtmlBodyFast(html);
            html = StripHtmlTags(html);
            html = StripHtmlEntities(html) ?? string.Empty; // Remove HTML entities
            // Any run of two or more whitespace characters, line breaks included, becomes one
            // space, so "a\n\nb" ends as "a b"; a single tab or newline stays.
            html = Regex.Replace(html, @"\s{2,}", " ", RegexOptions.Singleline); // Normalize whitespace
            return html.Trim();
        }
        /// <summary>
        /// Returns the trimmed text between the opening body tag and the closing one, or the input
        /// unchanged when either tag is missing or they are out of order.
        /// </summary>
        public static string ExtractHtmlBodyFast(string? htmlCode)
        {
            if (string.IsNullOrEmpty(htmlCode))
            {
                return htmlCode!;
            }

            // Find the <body> tag start
            int bodyStart = htmlCode.IndexOfNoCase("<body");
            if (bodyStart < 0)
            {
                return htmlCode; // No <body> tag found, return original
            }

            // Find the </body> end tag
            int bodyEnd = htmlCode.IndexOfNoCase("</body>");
            // Also covers a missing closing tag, where the search returns -1.
            if (bodyEnd < bodyStart)
            {
                return htmlCode; // No valid closing </body>
            }

            // Move start position to after the opening <body> tag
            int contentStart = htmlCode.IndexOf(">", bodyStart, StringComparison.Ordinal) + 1;
            if (contentStart > bodyEnd)
            {
                return htmlCode; // No valid content inside <body>
            }

            // Extract and return content
            int length = bodyEnd - contentStart;
            return htmlCode.Substring(contentStart, length).Trim();
        }

        /// <summary>
        /// Named entities are replaced by a space rather than decoded; numeric ones such as
        /// "&amp;#160;" do not match, since '#' is not a word character.
        /// </summary>
        public static string? StripHtmlEntities(string? html)
        {
            if (string.IsNullOrEmpty(html)) return html;

            html = html.Replace("&nbsp;", " "); // Common case
            return Regex.Replace(html, @"&\w+;", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Uses a regex to remove every opening or closing tag whose name is not in validTags, then
        /// decodes entities and normalizes line endings to Environment.NewLine. Blank input gives
        /// null, unlike most helpers here.
        /// </summary>
        public static string? StripHtmlTagsIntelliNew(string? html, params string[] validTags)
        {
            if (string.IsNullOrWhiteSpace(html))
            {
                return null;
            }

            // dummy tag, unlikely to be in the text.
            if (validTags.Length == 0)
            {
                // With an empty list the alternation would match the empty string, the negative
                // lookahead would then fail at every tag name, and nothing would be removed; a
                // name that is never used keeps the lookahead meaningful.
                validTags = ["dummy1234235643"];
            }

            // Lower-casing the names together with RegexOptions.IgnoreCase makes the kept-tag list
            // case-insensitive.
            string[] lowerTags = validTags.Select(tag => tag.ToLowerInvariant()).ToArray();
            // With validTags "b", both "<b>" and "</b>" stay, but "<br>" is removed because \b
            // does not hold between "b" and "r".
            string pattern = $@"</?(?!\b({string.Join("|", lowerTags.Select(Regex.Escape))})\b)\b[^<>]*>";

            string result = WebUtility.HtmlDecode(Regex.Replace(html, pattern, string.Empty, RegexOptions.IgnoreCase).ReplaceNoCase("&nbsp;", " ")) ?? string.Empty;
            return result.Trim().ReplaceLineEndings();
        }

        /// <summary>
        /// Scans character by character. searchIndex counts open '&lt;' characters, and a character
        /// is copied only at depth zero or while the tag last opened is in validTags. GetHtmlTag
        /// upper-cases the name and appends ';', so kept tags must be given in that form, such as
        /// "B;". Called with no tags, as MakePureTextFromHtmlForExcerpts does, it removes all tags
        /// and keeps the text between them.
        /// </summary>
        public static string StripHtmlTags(string html, params string[] validTags)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            string result = string.Empty;
            int searchIndex = 0;
            bool isValidTag = false;

            for (int i = 0; i < html.Length; i++)
            {
                char c = html[i];

                switch (c)
                {
                    // Each '<' raises the depth and decides again whether the tag that follows is
                    // kept.
                    case '<':
                        ++searchIndex;
                        isValidTag = GetHtmlTag(html, i, validTags);
                        break;
                    // A '>' with no '<' open is treated as text and copied. For a dropped tag its
                    // closing '>' is skipped by continue; for a kept tag it is copied.
                    case '>' when searchIndex > 0:
                        --searchIndex;
                        if (!isValidTag)
                            continue;
                        break;
                }

                if (searchIndex == 0 | isValidTag)
                    result += html[i];
            }
            // Runs over the whole result, so a "style=" or "class=" in plain text is cut as well
            // as one inside a kept tag.
            result = stripIllegalCode(result);

            return result;
        }

        /// <summary>
        /// Trims, spells out German umlauts and ß, replaces each run of invalid characters with
        /// replaceCharacter, turns anything isValidFileNameChar rejects into '-', collapses
        /// hyphens, trims '-' from both ends and lower-cases. "Größe Ä!" becomes "groesse_ae_". \w
        /// also admits letters such as 'é', which isValidFileNameChar then rejects, so "Café"
        /// becomes "Caf-" and ends as "caf".
        /// </summary>
        public static string? MakeValidObjectID(string name, string replaceCharacter = "_")
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            name = name.Trim();

            string objectId = name;

            objectId = objectId.Replace("Ä", "Ae");
            objectId = objectId.Replace("Ö", "Oe");
            objectId = objectId.Replace("Ü", "Ue");
            objectId = objectId.Replace("ß", "ss");

            objectId = objectId.Replace("ä", "ae");
            objectId = objectId.Replace("ö", "oe");
            objectId = objectId.Replace("ü", "ue");

            Regex regex = new Regex(InvalidObjectIDPattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);

            StringBuilder sb = new StringBuilder(regex.Replace(objectId, replaceCharacter));
            for (int i = 0; i < sb.Length; i++)
            {
                if (isValidFileNameChar(sb[i]) == false)
                {
                    sb[i] = '-';
                }
            }
            // Two non-overlapping passes shrink runs of up to four hyphens to one; a run of five
            // ends as two.
            sb.Replace("--", "-");
            sb.Replace("--", "-");

            return sb.ToString().Trim('-').ToLowerInvariant();
        }

        /// <summary>
        /// Trailing dots are trimmed after the shared file-name rules are applied. Null or empty
        /// input gives an empty string here, while MakeValidFileName returns it unchanged.
        /// </summary>
        public static string MakeValidFolderName(string? folderName, ValidFileOrFolderNameParameters? info = null)
        {
            string? result = makeValidFileName(folderName, '-', info ?? new ValidFileOrFolderNameParameters());
            return (result ?? string.Empty).TrimEnd('.');
        }

        /// <summary>
        /// A null info means default parameters.
        /// </summary>
        public static string? MakeValidFileName(string? fileName, ValidFileOrFolderNameParameters? info = null)
        {
            return makeValidFileName(fileName, '-', info ?? new ValidFileOrFolderNameParameters());
        }

        /// <summary>
        /// The replacement character goes in for each disallowed character, so the length stays the
        /// same until AllowRewrite collapses the runs.
        /// </summary>
        private static string? makeValidFileName(string? fileName, char replaceCharacter, ValidFileOrFolderNameParameters info)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            string replace = replaceCharacter.ToString();
            // Umlauts are spelled out before RemoveDiacritics runs; the other order would turn
            // "Müller" into "Muller" instead of "Mueller". Other accented letters lose their
            // marks, so 'é' becomes 'e'.
            string text = RemoveDiacritics(fileName
                .Replace("Ä", "Ae")
                .Replace("Ö", "Oe")
                .Replace("Ü", "Ue")
                .Replace("ß", "ss")
                .Replace("ä", "ae")
                .Replace("ö", "oe")
                .Replace("ü", "ue"));

            List<char> validChars = info.AdditionalValidChars != null && info.AdditionalValidChars.Length > 0
                ? info.AdditionalValidChars.ToList()
                : new List<char>();

            StringBuilder sb = new StringBuilder(text);
            for (int i = 0; i < sb.Length; i++)
            {
                // Pass the extracted validChars directly
                if (isValidFileNameChar(sb[i], validChars) == false)
                {
                    sb[i] = replaceCharacter;
                }
            }

            // The URL pass is narrower than the file-name one and also replaces ! , + ( ) { } ' as
            // well as any additional valid characters.
            if (info.ForUrl)
            {
                for (int i = 0; i < sb.Length; i++)
                {
                    if (isValidUrlChar(sb[i]) == false)
                    {
                        sb[i] = replaceCharacter;
                    }
                }
            }

            string t;
            // Collapses each run of the replacement character to one, so "a<>b" with '-' becomes
            // "a--b" and then "a-b"; AllowEndTrim also strips it from both ends.
            if (info.AllowRewrite)
            {
                // Media objects names like "http//:xllfjjj___jjldkfjölksjflksjflksjfljsd"
                // would just be unnecessary.
                t = Regex.Replace(sb.ToString(), StringHelper.EscapeRXPattern(replace) + "{2,}", replace, RegexOptions.Singleline);
                t = info.AllowEndTrim ? t.Trim(replaceCharacter) : t;
            }
            else
            {
                t = sb.ToString();
            }

            // Lower-casing comes last, after all the replacements.
            if (info.ForceLowerCase)
            {
                t = t.ToLowerInvariant();
            }
            return t;
        }

        /// <summary>
        /// Decomposing to FormD splits accented letters into a base letter plus non-spacing marks,
        /// which are dropped, and FormC then recomposes what is left. Letters with no
        /// decomposition, such as 'ø', pass through unchanged.
        /// </summary>
        private static string RemoveDiacritics(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;

            var normalized = text.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();
            foreach (var c in normalized)
            {
                // Only keep it if it's NOT a diacritic (non-spacing mark)
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Stricter than the OS rules: only ASCII letters, digits, the punctuation in
        /// isValidFileNameChar and the given extras pass. A space is invalid unless it is added,
        /// and null or empty returns false.
        /// </summary>
        public static bool IsValidFileName(string? fileName, char[]? additionalValidChars = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            List<char> validChars = additionalValidChars != null && additionalValidChars.Length > 0
                                        ? new List<char>(additionalValidChars)
                                        : new List<char>();

            return fileName.All(c => isValidFileNameChar(c, validChars));
        }
        /// <summary>
        /// Turns a backslash followed by one of a b f n r t v ' " \ into the character it names;
        /// every other backslash sequence is left alone.
        /// </summary>
        public static string? ConvertLiteralsToEscapes(string? text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // One pass, so an escaped backslash followed by a letter, such as "\\n", stays as it is.
            return Regex.Replace(text, @"\\[abfnrtv'""\\]", m => Regex.Unescape(m.Value));

        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes that the later replacements add are
        /// not doubled again; a tab becomes the two characters "\t". A null text throws, because
        /// Replace is called on it.
        /// </summary>
        public static string ConvertEscapesToLiterals(string text)
        {
            return text
                .Replace("\\", "\\\\")
                .Replace("\a", "\\a")
                .Replace("\b", "\\b")
                .Replace("\f", "\\f")
                .Replace("\n", "\\n")
                .Replace("\r", "\\r")
                .Replace("\t", "\\t")
                .Replace("\v", "\\v")
                .Replace("'", "\\'")
                .Replace("\"", "\\\"")
                ;
        }

        /// <summary>
        /// ASCII only: the first character must be a letter or '_', and the rest letters, digits or
        /// '_'. "_a1" passes, "1a" fails.
        /// </summary>
        public static bool IsValidIdentifier(string? text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            char c = text[0];
            if (((c < 'a' || c > 'z') && (c < 'A' || c > 'Z')) && c != '_')
            {
                return false;
            }

            for (int i = 1; i < text.Length; i++)
            {
                c = text[i];
                if (((c < 'A' || c > 'Z') && (c < 'a' || c > 'z')) && ((c < '0' || c > '9') && (c != '_')))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Null and empty count as valid. The characters ? &amp; % = - + are removed and the rest
        /// must be an identifier, so "?id=5" checks "id5" and passes, while "=5" checks "5" and
        /// fails.
        /// </summary>
        public static bool IsValidUrlParamString(string? s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return true;
            }

            return IsValidIdentifier(
                s.Trim().Replace("?", string.Empty)
                .Replace("&", string.Empty)
                .Replace("%", string.Empty)
                .Replace("=", string.Empty)
                .Replace("-", string.Empty)
                .Replace("+", string.Empty)
            );
        }

        public static string? PrettyPrintUrl(string? url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            url = url.Trim();
            if (url.ToLowerInvariant()
                    .StartsWith("http://") == false)
            {
                return url;
            }

            return url.Substring("http://".Length);
        }

        /// <summary>
        /// Adds a scheme only when the text has none: no "://" after the first character, and no
        /// "news:" or "mailto:" at the start.
        /// </summary>
        public static string? GetWellFormedUrl(string? url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            string lowercaseUrl = url.ToLowerInvariant();

            if (lowercaseUrl.IndexOf("://", StringComparison.Ordinal) <= 0 &&
                lowercaseUrl.IndexOf("news:", StringComparison.Ordinal) != 0 &&
                lowercaseUrl.IndexOf("mailto:", StringComparison.Ordinal) != 0)
            {
                if (lowercaseUrl.IndexOf("www.", StringComparison.Ordinal) == 0)
                {
                    url = "http://" + url;
                }
                else
                {
                    // Otherwise an '@' anywhere after the first character marks it as an e-mail
                    // address and "mailto:" is prepended; all other text is returned unchanged.
                    if (lowercaseUrl.IndexOf('@') > 0)
                    {
                        url = "mailto:" + url;
                    }
                }
            }
            return url;
        }

        // With spaces.
        public static bool IsValidDirectoryNameRelaxed(string? name)
        {
            return IsValidDirectoryName(name, ' ');
        }

        /// <summary>
        /// Null or empty counts as valid. The Where call collects the characters outside the
        /// built-in set, with '/' allowed only as the first character, and All over an empty
        /// sequence is true. So "/a b" with ' ' as an extra passes, while "a/b" fails.
        /// </summary>
        public static bool IsValidDirectoryName(string? name, params char[] additionalValidChars)
        {
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            List<char> moreValidChars = new List<char>();

            if (additionalValidChars.Any())
            {
                moreValidChars.AddRange(additionalValidChars);
            }

            return
                name!.Where((ch, i) =>
                        (!(ch >= 'A' && ch <= 'Z') &&
                         !(ch >= 'a' && ch <= 'z') &&
                         !(ch >= '0' && ch <= '9') &&
                         !(ch == '/' && i == 0) &&
                         ch != '!' &&
                         ch != '$' &&
                         ch != '\'' &&
                         ch != '(' &&
                         ch != ')' &&
                         ch != '+' &&
                         ch != ',' &&
                         ch != '-' &&
                         ch != '.' &&
                         ch != '_'))
                    .All(ch => moreValidChars.Count > 0 && moreValidChars.Contains(ch));
        }
        /// <summary>
        /// CRLF is folded to LF first so it is not doubled, then lone CRs become LF, then every LF
        /// becomes CRLF; "a\rb\n" ends as "a\r\nb\r\n".
        /// </summary>
        public static string? CorrectLineBreaks(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            value = value.Replace("\r\n", "\n");
            value = value.Replace("\r", "\n");
            value = value.Replace("\n", "\r\n");
            return value;
        }

        /// <summary>
        /// "]]&gt;" would close a CDATA section early, so it is written as "}}&gt;";
        /// CheckUnescapeForNestedCDataSection turns it back.
        /// </summary>
        public static string? CheckEscapeForNestedCDataSection(string? text)
        {
            if (string.IsNullOrEmpty(text) || !text.Contains("]]>"))
            {
                return text;
            }

            return text.Replace("]]>", "}}>");
        }

        public static object? CheckUnescapeForNestedCDataSection(string? text)
        {
            if (string.IsNullOrEmpty(text) || !text.Contains("}}>"))
            {
                return text;
            }

            return text.Replace("}}>", "]]>");
        }

        /// <summary>
        /// Reads the tag name after the '&lt;' at pos. It skips whitespace and reads up to the next
        /// whitespace or '&gt;', drops a leading '/', upper-cases the name and appends ';', then
        /// looks for it in tags. "&lt;b class='x'&gt;" and "&lt;/b&gt;" both give "B;", and the
        /// lookup is case-sensitive.
        /// </summary>
        private static bool GetHtmlTag(string html, int pos, ICollection<string>? tags)
        {
            html ??= string.Empty;

            StringCollection tagCollection = new StringCollection();
            if (tags is { Count: > 0 })
            {
                tagCollection.AddRange(tags);
            }

            // Moves past the '<' itself; a '<' at the very end of the text names no tag.
            pos++;
            if (pos >= html.Length)
            {
                return false;
            }

            html = html.ToUpper();

            while (pos < html.Length && (html[pos] == ' ' || html[pos] == '\n' || html[pos] == '\r' || html[pos] == '\t'))
            {
                pos++;
            }

            string tag = string.Empty;
            while (pos < html.Length && html[pos] != ' ' && html[pos] != '\n' && html[pos] != '\r' && html[pos] != '\t' &&
                   html[pos] != '>')
            {
                tag += html[pos++];
            }

            if (tag.IndexOf('/') == 0)
            {
                tag = tag.Substring(1, tag.Length - 1);
            }

            tag += ";";
            return tagCollection.IndexOf(tag) >= 0;
        }

        /// <summary>
        /// Removes STYLE= and CLASS= attributes. It searches an upper-cased copy and rebuilds both
        /// copies after each cut, so the positions stay aligned.
        /// </summary>
        private static string? stripIllegalCode(string? html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            string[] illegalAttributes = ["STYLE=", "CLASS="];

            string s = html.ToUpper();
            for (int i = 0; i < 2; i++)
            {
                int pos = s.IndexOf(illegalAttributes[i], StringComparison.Ordinal);
                while (pos >= 0)
                {
                    // The character after '=' decides where the cut ends. A quote means through
                    // the matching quote, so corrector is 1 to include it; anything else means up
                    // to, but not including, the next '>'. `<p style="a">x` becomes `<p >x`, and
                    // `<p class=a>` becomes `<p >`.
                    char stringSeparator = pos + illegalAttributes[i].Length < s.Length ? s[pos + illegalAttributes[i].Length] : '>';
                    int corrector = 1;
                    if (stringSeparator != '"' && stringSeparator != '\'')
                    {
                        stringSeparator = '>';
                        corrector = 0;
                    }
                    int nextpos = s.IndexOf(stringSeparator, pos + illegalAttributes[i].Length + corrector);
                    // With no terminator the rest is left as it is and the search moves on to the
                    // next attribute.
                    if (nextpos < 0)
                    {
                        break;
                    }
                    html = html.Substring(0, pos) + html.Substring(nextpos + corrector);
                    s = html.ToUpper();
                    pos = s.IndexOf(illegalAttributes[i], StringComparison.Ordinal);
                }
            }
            return html;
        }

        /// <summary>
        /// Allows only ASCII letters, digits and _ - . $.
        /// </summary>
        private static bool isValidUrlChar(char ch)
        {
            return ((ch >= 'A' && ch <= 'Z') ||
                    (ch >= 'a' && ch <= 'z') ||
                    (ch >= '0' && ch <= '9') ||
                    ch == '_' ||
                    ch == '-' ||
                    ch == '.' ||
                    ch == '$');
        }

        /// <summary>
        /// The extra characters are consulted only when the base set fails; the space is not in the
        /// base set.
        /// </summary>
        private static bool isValidFileNameChar(char ch, ICollection<char>? additionalValidChars = null)
        {
            bool result =
                (ch >= 'A' && ch <= 'Z') ||
                (ch >= 'a' && ch <= 'z') ||
                (ch >= '0' && ch <= '9') ||
                ch is
                    '_'
                    or '-'
                    or '.'
                    or '!'
                    or ','
                    or '$'
                    or '+'
                    or '('
                    or ')'
                    or '{'
                    or '}'
                    or '\'';

            if (result)
            {
                return true;
            }

            return additionalValidChars is { Count: > 0 } && additionalValidChars.Contains(ch);
        }

        /// <summary>
        /// Uses the host's invalid file-name characters, which include '/' on every platform and
        /// also '\' and ':' on Windows; when none occur, the input is returned unchanged.
        /// </summary>
        public static string? RemoveIllegalPathCharacters(this string? fileName, char replacement)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            char[] illegalChars = Path.GetInvalidFileNameChars();

            if (fileName!.IndexOfAny(illegalChars) < 0)
            {
                return fileName;
            }

            StringBuilder sb = new StringBuilder(fileName);
            for (int i = 0; i < sb.Length; i++)
            {
                foreach (char ch in illegalChars)
                {
                    if (sb[i] == ch)
                    {
                        sb[i] = replacement;
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Null-safe trim; null and empty come back unchanged.
        /// </summary>
        public static string? Trim(string? s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                return s.Trim();
            }

            return s;
        }

        /// <summary>
        /// Lower-cases the first two characters, not just one: "IDValue" becomes "idValue", "Name"
        /// becomes "name" and "ABCd" becomes "abCd". Strings of up to two characters are
        /// lower-cased entirely.
        /// </summary>
        public static string? MakeCamelCase(this string? s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            if (s!.Length <= 2)
            {
                return s.ToLowerInvariant();
            }
            return s.Substring(0, 2).ToLowerInvariant() + s.Substring(2);
        }

        /// <summary>
        /// Splits only on Environment.NewLine. When there are more lines than lineCount, it keeps
        /// the first lineCount and adds a final line holding "…", so five lines with lineCount 2
        /// give three lines. Blank text comes back unchanged.
        /// </summary>
        public static string GetFirstLines(this string? text, int lineCount)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text!;
            }

            string[] lines = text!.Split(new[] { Environment.NewLine },
                StringSplitOptions.None);
            if (lines.Length > lineCount)
            {
                return string.Join(Environment.NewLine, lines.Take(lineCount)) + Environment.NewLine + "…";
            }

            return text;
        }

        /// <summary>
        /// Paths within length come back unchanged, and null gives an empty string.
        /// </summary>
        public static string GetShortenedPath(string? path, int length = DefaultShortenedLength, bool alternative = false)
        {
            if (string.IsNullOrEmpty(path) || path.Length <= length)
            {
                return path ?? string.Empty;
            }

            if (alternative)
            {
                // The buffer has room for length characters plus one. If the API call fails, the
                // original path is returned.
                StringBuilder sb = new StringBuilder(length + 1);

                return PathCompactPathEx(sb, path!, length, 0) == false ? path : sb.ToString();
            }
            else
            {
                // Splits on backslashes only, so Windows-style paths are assumed.
                List<string> parts = new List<string>(path.Split('\\'));
                string result;

                // Paths with fewer than five segments keep only their last length-1 characters,
                // joined after "…" by ZspPathHelper.Combine.
                if (parts.Count < 5)
                {
                    return ZspPathHelper.Combine("…", path.Substring(path.Length - (length - "…".Length), length - "…".Length)) ?? string.Empty;
                }

                // The first two and the last two segments are always kept, so the result can still
                // exceed length.
                string front = parts[0] + "\\" + parts[1] + "\\…";
                parts.RemoveAt(0); // Remove C: and \:
                parts.RemoveAt(0); // Remove \program files or \users
                string rear = "…\\" + parts[^2] + "\\" + parts[^1]; // The last two parts.
                parts.RemoveAt(parts.Count - 1); // Remove filename
                parts.RemoveAt(parts.Count - 1); // Remove second to last part

                while (parts.Count > 1 && front.Length + rear.Length + parts.Sum(p => p.Length) + parts.Count > length)
                {
                    parts.RemoveAt(0);
                }

                string mid = string.Empty;
                parts.ForEach(p => mid += p + @"\");

                result = ZspPathHelper.Combine(front, mid, rear)?.TrimEnd('\\') ?? string.Empty;

                return result;
            }
        }

        /// <summary>
        /// Encodes only double and single quotes; &amp;, &lt; and &gt; are left as they are.
        /// </summary>
        public static string? HtmlEncodeQuotes(string? text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return text!.Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// The IsBase64String check catches most bad input without an exception being thrown; the
        /// catch covers the rest. Null and empty give null.
        /// </summary>
        public static byte[]? SafeFromBase64String(string? s)
        {
            if (string.IsNullOrEmpty(s) || !s!.IsBase64String())
            {
                return null;
            }

            try
            {
                return Convert.FromBase64String(s);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// After trimming, the length must be a multiple of 4 and the text made only of base64
        /// characters, with up to three '=' at the end. "QUJD" passes and "QUJ" fails. Null gives
        /// false, but an empty string gives true.
        /// </summary>
        public static bool IsBase64String(this string? s)
        {
            s = s?.Trim();

            return s?.Length % 4 == 0 && Regex.IsMatch(s, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);
        }
    }
}
