/*
 * Offers static string helpers for whitespace cleanup, DOS-wildcard-to-regex conversion, HTML tag
 * and entity stripping, URL shaping and escape-sequence conversion. It also turns arbitrary text
 * into object IDs and file or folder names and checks those forms. The name builders transliterate
 * German umlauts and ß first, then replace every character outside a fixed ASCII set, and can
 * collapse dashes, trim and lower-case the result. StripHtmlTags walks the text keeping
 * angle-bracket depth, asks GetHtmlTag whether each tag is in the allowed list, and finally lets
 * stripIllegalCode cut STYLE= and CLASS= values. Most helpers return null or empty input
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Collections;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
    public static class ProducerStringHelper
    {
        /// <summary>
        /// Matches runs of characters other than braces, dash, word characters and $.
        /// MakeValidObjectID replaces each run with one replacement string.
        /// </summary>
        private const string InvalidObjectIDPattern = @"[^\{\}\-\w\$]+";

        private const string ValidObjectIDPattern = @"^[\w-\}\{\$]+$";

        public const string ValidFileNameCharactersGroup = @"[a-zA-Z_0-9%$\{\}\-\.\+!\\\(\),]";

        public const string InvalidFileNameCharactersGroup = @"[^a-zA-Z_0-9%$\{\}\-\.\+!\\\(\),]";

        #region Methods

        /// <summary>
        /// Same result as Trim below: null and empty come back unchanged, anything else is trimmed.
        /// </summary>
        public static string TrimIntelligent(this string text)
        {
            return !string.IsNullOrEmpty(text) ? text.Trim() : text;
        }

        /// <summary>
        /// Each pass over double spaces halves a run, so two passes reduce runs of up to four
        /// spaces to one. "a    b" becomes "a  b" and then "a b".
        /// </summary>
        public static string MakeSingleLine(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            return text.Replace(Environment.NewLine, " ").Replace("  ", " ").Replace("  ", " ").Trim();
        }

        /// <summary>
        /// ? and * are swapped for marker text before escaping so that the escape step does not
        /// alter them. Afterwards ? becomes ".", # becomes "[0-9]" and * becomes the lazy
        /// "(?:.*?)". No anchors are added, so callers add ^ and $ if they need a whole-string
        /// match.
        /// </summary>
        public static string ConvertDosWildcardsToRegex(this string pattern)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                return pattern;
            }

            pattern = pattern.Replace(@"?", @":d7d9f52ead4f11db96df005056c00008:");
            pattern = pattern.Replace(@"*", @":ef2730d1ad4f11db96df005056c00008:");
            pattern = StringHelper.EscapeRXPattern(pattern);
            pattern = pattern.Replace(@":d7d9f52ead4f11db96df005056c00008:", @".");
            pattern = pattern.Replace(@"#", @"[0-9]");
            pattern = pattern.Replace(@":ef2730d1ad4f11db96df005056c00008:", @"(?:.*?)");
            return pattern;
        }

        /// <summary>
        /// Returns an empty list for a null or failed match. For a successful match it includes
        /// group 0, the whole match, plus every group that took part.
        /// </summary>
        public static List<Group> GetEffectiveMatchGroups(this Match match)
        {
            var groups = new List<Group>();
            if (match != null && match.Success)
            {
                groups.AddRange(match.Groups.Cast<Group>().Where(group => group.Success));
            }

            return groups;
        }

        /// <summary>
        /// Formats the value as short date plus short time in the current culture, or returns null
        /// when DateTimeHelper rejects the date.
        /// </summary>
        public static string FormatDateAndTime(DateTime value)
        {
            return DateTimeHelper.IsDateValid(value) ? $"{value.ToShortDateString()} {value.ToShortTimeString()}" : null;
        }

        /// <summary>
        /// Each extra allowed character is first turned into '_', which the pattern accepts, so
        /// those characters pass the check.
        /// </summary>
        public static bool IsValidObjectID(string objectID, params char[] additionalValidChars)
        {
            if (additionalValidChars != null)
            {
                objectID = additionalValidChars.Aggregate(objectID, (current, c) => current.Replace(c, '_'));
            }

            return Regex.IsMatch(objectID, ValidObjectIDPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        public static string StripHtmlEntities(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            html = html.Replace("&nbsp;", " ");
            // Every named entity becomes a single space; numeric ones such as &#160; are not
            // matched by \w+ and stay.
            return Regex.Replace(html, @"&\w+;", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Allowed tags are compared in upper case with a trailing ';', so pass "B;" to keep
        /// &lt;b&gt; and &lt;/b&gt;. With that list, "&lt;b&gt;x&lt;/b&gt;&lt;i&gt;y&lt;/i&gt;"
        /// gives "&lt;b&gt;x&lt;/b&gt;y": the text between disallowed tags is kept while the tags
        /// themselves are dropped. Kept tags then lose any STYLE= or CLASS= values.
        /// </summary>
        public static string StripHtmlTags(string html, params string[] validTags)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            string s = string.Empty;
            int bracket_count = 0;
            bool is_inside_valid_tag = false;

            for (int pos = 0; pos < html.Length; pos++)
            {
                if (html[pos] == '<')
                {
                    bracket_count++;
                    // Each '<' decides afresh whether the tag that follows is kept, and that
                    // decision holds until the next '<'.
                    is_inside_valid_tag = GetHtmlTag(html, pos, validTags);
                }
                else if (html[pos] == '>' && bracket_count > 0)
                {
                    bracket_count--;
                    if (!is_inside_valid_tag)
                    {
                        // Skips only the closing '>' of a dropped tag; the '>' of a kept tag falls
                        // through and is appended.
                        continue;
                    }
                }

                if (bracket_count == 0 || is_inside_valid_tag)
                {
                    s += html[pos];
                }
            }

            s = stripIllegalCode(s);
            return s;
        }

        /// <summary>
        /// For example, "Größe Übersicht" becomes "Groesse Uebersicht", the space run becomes "_",
        /// and the result is lower-cased to "groesse_uebersicht". Characters the regex kept as word
        /// characters but the file-name check rejects, such as accented letters, become '-'. Dashes
        /// are then collapsed and trimmed from both ends.
        /// </summary>
        public static string MakeValidObjectID(string name, string replaceCharacter = "_")
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            string s = name;
            s = s.Replace("Ä", "Ae");
            s = s.Replace("Ö", "Oe");
            s = s.Replace("Ü", "Ue");
            s = s.Replace("ß", "ss");
            s = s.Replace("ä", "ae");
            s = s.Replace("ö", "oe");
            s = s.Replace("ü", "ue");
            var regEx = new Regex(InvalidObjectIDPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);
            var stringBuilder = new StringBuilder(regEx.Replace(s, replaceCharacter));
            for (int i = 0; i < stringBuilder.Length; i++)
            {
                if (!isValidFileNameChar(stringBuilder[i]))
                {
                    stringBuilder[i] = '-';
                }
            }

            // Two passes reduce runs of up to four dashes to one.
            stringBuilder.Replace("--", "-");
            stringBuilder.Replace("--", "-");
            var name2 = stringBuilder.ToString().Trim('-').ToLowerInvariant();
            return name2;
        }

        public static string MakeValidFolderName(string folderName, ValidFileOrFolderNameParameters info = null)
        {
            return makeValidFileName(folderName, '-', info ?? new ValidFileOrFolderNameParameters());
        }

        public static string MakeValidFileName(string fileName, ValidFileOrFolderNameParameters info = null)
        {
            return makeValidFileName(fileName, '-', info ?? new ValidFileOrFolderNameParameters());
        }

        /// <summary>
        /// Both public callers pass '-' as the replacement. For example, "a  b?" becomes "a--b-".
        /// With AllowRewrite it becomes "a-b-", and with AllowEndTrim as well it becomes "a-b".
        /// ForceLowerCase applies in either case. Spaces are always replaced unless listed in
        /// AdditionalValidChars.
        /// </summary>
        private static string makeValidFileName(string fileName, char replaceCharacter, ValidFileOrFolderNameParameters info)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            string s = fileName;
            s = s.Replace("Ä", "Ae");
            s = s.Replace("Ö", "Oe");
            s = s.Replace("Ü", "Ue");
            s = s.Replace("ß", "ss");
            s = s.Replace("ä", "ae");
            s = s.Replace("ö", "oe");
            s = s.Replace("ü", "ue");

            // An empty extra-character array is treated like none, so isValidFileNameChar only
            // looks at its fixed set.
            List<char> additionalValidCharsList = info.AdditionalValidChars == null || info.AdditionalValidChars.Length <= 0 ? null : new List<char>(info.AdditionalValidChars);

            var stringBuilder = new StringBuilder(s);
            for (int i = 0; i < stringBuilder.Length; i++)
            {
                if (!isValidFileNameChar(stringBuilder[i], additionalValidCharsList))
                {
                    stringBuilder[i] = replaceCharacter;
                }
            }

            string name;
            if (info.AllowRewrite)
            {
                stringBuilder.Replace("--", "-");
                stringBuilder.Replace("--", "-");

                name = info.AllowEndTrim ? stringBuilder.ToString().Trim('-') : stringBuilder.ToString();
            }
            else
            {
                name = stringBuilder.ToString();
            }

            if (info.ForceLowerCase)
            {
                name = name.ToLowerInvariant();
            }

            return name;
        }

        /// <summary>
        /// Unlike IsValidDirectoryName, empty or null input is reported as invalid here.
        /// </summary>
        public static bool IsValidFileName(string fileName, char[] additionalValidChars = null)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            var additionalValidCharsList = additionalValidChars == null || additionalValidChars.Length <= 0 ? null : new List<char>(additionalValidChars);
            return fileName.All(c => isValidFileNameChar(c, additionalValidCharsList));
        }

        public static string PrettyPrintUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }

            url = url.Trim();
            if (url.ToLowerInvariant().StartsWith("http://"))
            {
                return url.Substring("http://".Length);
            }

            if (url.ToLowerInvariant().StartsWith("https://"))
            {
                return url.Substring("https://".Length);
            }

            return url;
        }

        /// <summary>
        /// Turns written escape sequences into the characters they name, for example backslash
        /// followed by n into a newline, and \' into '. Null text makes Regex.Replace throw.
        /// </summary>
        public static string ConvertLiteralsToEscapes(string text)
        {
            // One pass, so that an escaped backslash followed by n is not read as a newline.
            return Regex.Replace(text, @"\\[abfnrtv'""\\]", m => Regex.Unescape(m.Value));
        }

        public static string ConvertEscapesToLiterals(string text)
        {
            string escapedText = text;
            // Backslashes are doubled first, so the backslashes added by the following
            // replacements are not doubled again. A tab becomes the two characters backslash and
            // t.
            escapedText = escapedText.Replace(@"\", @"\\");
            escapedText = escapedText.Replace("\a", "\\a");
            escapedText = escapedText.Replace("\b", "\\b");
            escapedText = escapedText.Replace("\f", "\\f");
            escapedText = escapedText.Replace("\n", "\\n");
            escapedText = escapedText.Replace("\r", "\\r");
            escapedText = escapedText.Replace("\t", "\\t");
            escapedText = escapedText.Replace("\v", "\\v");
            escapedText = escapedText.Replace("'", "\\'");
            escapedText = escapedText.Replace("\"", "\\\"");
            return escapedText;
        }

        /// <summary>
        /// Accepts only ASCII: the first character must be a letter or '_', and the rest letters,
        /// digits or '_'. For example, "_a1" passes and "1a" fails.
        /// </summary>
        public static bool IsValidIdentifier(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var c = text[0];
            if (c < 'a' || c > 'z')
            {
                if (c < 'A' || c > 'Z')
                {
                    if (c != '_')
                    {
                        return false;
                    }
                }
            }

            for (var i = 1; i < text.Length; i++)
            {
                c = text[i];

                if (c < 'a' || c > 'z')
                {
                    if (c < 'A' || c > 'Z')
                    {
                        if (c < '0' || c > '9')
                        {
                            if (c != '_')
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Null or empty input counts as valid, but whitespace-only input trims to empty and fails.
        /// After the URL punctuation is removed, "a=1&amp;b=2" is checked as "a1b2" and passes,
        /// while "1=2" becomes "12" and fails on its leading digit.
        /// </summary>
        public static bool IsValidUrlParamString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return true;
            }

            string t = s.Trim();
            t = t.Replace("?", string.Empty);
            t = t.Replace("&", string.Empty);
            t = t.Replace("%", string.Empty);
            t = t.Replace("=", string.Empty);
            t = t.Replace("-", string.Empty);
            t = t.Replace("+", string.Empty);

            return IsValidIdentifier(t);
        }

        public static string GetWellFormedUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var lower = url.ToLowerInvariant();
            if (lower.IndexOf("://", StringComparison.Ordinal) <= 0 && lower.IndexOf("news:", StringComparison.Ordinal) != 0 && lower.IndexOf("mailto:", StringComparison.Ordinal) != 0)
            {
                if (lower.IndexOf("www.", StringComparison.Ordinal) == 0)
                {
                    url = @"http://" + url;
                }
                else if (lower.IndexOf('@') > 0)
                {
                    url = @"mailto:" + url;
                }
            }

            return url;
        }

        /// <summary>
        /// Same as IsValidDirectoryName but also accepting spaces, so "My Docs" passes here and
        /// fails in the strict form.
        /// </summary>
        public static bool IsValidDirectoryNameRelaxed(string name)
        {
            return IsValidDirectoryName(name, ' ');
        }

        /// <summary>
        /// Empty or null names count as valid. The Where keeps only characters outside the built-in
        /// set, in which '/' is allowed anywhere except the first position. Each kept character
        /// must then be in the extra list, so with no extras any such character fails. Braces are
        /// not in this set, unlike the file-name check.
        /// </summary>
        public static bool IsValidDirectoryName(string name, params char[] additionalValidChars)
        {
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }

            var additionalValidCharList = new List<char>();
            if (additionalValidChars != null)
            {
                additionalValidCharList.AddRange(additionalValidChars);
            }

            return name.Where((ch, i) => !(ch >= 'a' && ch <= 'z') && !(ch >= 'A' && ch <= 'Z') && !(ch >= '0' && ch <= '9') && (ch != '/' || i != 0) && ch != '$' && ch != '-' && ch != '_' && ch != '.' && ch != '+' && ch != '!' && ch != '\'' && ch != '(' && ch != ')' && ch != ',').All(ch => additionalValidCharList.Count > 0 && additionalValidCharList.Contains(ch));
        }

        public static string CorrectLineBreaks(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Normalizing to "\n" first keeps existing "\r\n" pairs from being doubled.
            // "a\rb\r\nc" ends as "a\r\nb\r\nc".
            value = value.Replace("\r\n", "\n");
            value = value.Replace("\r", "\n");

            // On Windows: only this is correct
            value = value.Replace("\n", "\r\n");

            return value;
        }

        /// <summary>
        /// "]]&gt;" inside text would end an enclosing CDATA section, so it is rewritten as
        /// "}}&gt;". CheckUnescapeForNestedCDataSection reverses this.
        /// </summary>
        public static string CheckEscapeForNestedCDataSection(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Contains("]]>") == false)
            {
                return text;
            }

            return text.Replace("]]>", "}}>");
        }

        /// <summary>
        /// Any "}}&gt;" in the text becomes "]]&gt;", whether or not the escape above produced it.
        /// </summary>
        public static object CheckUnescapeForNestedCDataSection(string text)
        {
            if (string.IsNullOrEmpty(text) || text.Contains("}}>") == false)
            {
                return text;
            }

            return text.Replace("}}>", "]]>");
        }

        /// <summary>
        /// Skips whitespace after '&lt;', reads up to whitespace or '&gt;', drops a leading '/',
        /// upper-cases the name and appends ';' before the lookup. "&lt; /p class=x&gt;" is looked
        /// up as "P;". A '&lt;' at the very end of the text is never an allowed tag.
        /// </summary>
        private static bool GetHtmlTag(string html, int pos, ICollection<string> tags)
        {
            var validTags = new StringCollection();
            if (tags != null && tags.Count > 0)
            {
                validTags.AddRange(tags);
            }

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
            while (pos < html.Length && html[pos] != ' ' && html[pos] != '\n' && html[pos] != '\r' && html[pos] != '\t' && html[pos] != '>')
            {
                tag += html[pos++];
            }

            if (tag.IndexOf('/') == 0)
            {
                tag = tag.Substring(1, tag.Length - 1);
            }

            tag += ';';

            int count = validTags.IndexOf(tag);

            return count >= 0;
        }

        /// <summary>
        /// Each STYLE= or CLASS= found anywhere, in any case, is cut out. A quoted value goes
        /// through its closing quote: `&lt;p style="a"&gt;` becomes `&lt;p &gt;`. An unquoted value
        /// goes up to but not including the next '&gt;': `&lt;p class=x&gt;` becomes `&lt;p &gt;`.
        /// </summary>
        private static string stripIllegalCode(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            string[] attributes = new string[] {
                "STYLE=",
                "CLASS="
            };

            var uhtml = html.ToUpper();
            // After each cut the upper-case copy is rebuilt and the search restarts from the
            // beginning. A value with no closing quote or '>' ends the search for that attribute.
            for (int i = 0; i < 2; i++)
            {
                int p = uhtml.IndexOf(attributes[i], StringComparison.Ordinal);
                while (p >= 0)
                {
                    char ch = p + attributes[i].Length < uhtml.Length ? uhtml[p + attributes[i].Length] : '>';
                    int quote_num;
                    switch (ch)
                    {
                        case '"':
                        case '\'':
                            quote_num = 1;
                            break;
                        default:
                            ch = '>';
                            quote_num = 0;
                            break;
                    }

                    int p1 = uhtml.IndexOf(ch, p + attributes[i].Length + quote_num);
                    if (p1 < 0)
                    {
                        break;
                    }

                    html = html.Substring(0, p) + html.Substring(p1 + quote_num);
                    uhtml = html.ToUpper();
                    p = uhtml.IndexOf(attributes[i], StringComparison.Ordinal);
                }
            }

            return html;
        }

        /// <summary>
        /// Allows ASCII letters and digits plus $ - _ . + ! ' ( ) { } and comma, and also any
        /// character in the optional extra list. Space, '%' and backslash are not in the fixed set.
        /// </summary>
        private static bool isValidFileNameChar(char ch, ICollection<char> additionalValidChars = null)
        {
            if (ch >= 'a' && ch <= 'z' || ch >= 'A' && ch <= 'Z' || ch >= '0' && ch <= '9' || ch == '$' || ch == '-' || ch == '_' || ch == '.' || ch == '+' || ch == '!' || ch == '\'' || ch == '(' || ch == ')' || ch == '{' || ch == '}' || ch == ',')
            {
                return true;
            }

            return additionalValidChars != null && additionalValidChars.Count > 0 && additionalValidChars.Contains(ch);
        }

        /// <summary>
        /// Returns the input untouched when it contains none of the platform's invalid file-name
        /// characters. Otherwise each such character is replaced one for one, so the length stays
        /// the same.
        /// </summary>
        public static string RemoveIllegalPathCharacters(this string fileName, char replacement)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return fileName;
            }

            var illegalChars = Path.GetInvalidFileNameChars();
            if (fileName.IndexOfAny(illegalChars) < 0)
            {
                return fileName;
            }

            var sb = new StringBuilder(fileName);
            for (var i = 0; i < sb.Length; i++)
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

        #endregion

        #region Properties

        public static string Trim(string s)
        {
            return !string.IsNullOrEmpty(s) ? s.Trim() : s;
        }

        #endregion

        #region Extension Methods

        /// <summary>
        /// The search resumes after each match, so replacement text is never rescanned. For
        /// example, "A-b-a" with "a" to "x" under OrdinalIgnoreCase gives "x-b-x".
        /// </summary>
        public static string Replace(this string str, string oldValue, string newValue, StringComparison comparison)
        {
            var sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }

            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }

        #endregion
    }
}
