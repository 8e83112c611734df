using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;

namespace NorvoFen.RuntimeBase.Code.Sys
{
	/// <summary>
	/// Hilfsmethoden zur Behandlung von Strings.
	/// </summary>
	public static class ProducerStringHelper
	{

		#region Cricket-Replacement-Tools

		private const string _invalidObjectIDPattern = "[^\\{\\}\\-\\w\\$]+";

		private const string _validObjectIDPattern = @"^[\w-\}\{\$]+$";
		private static string _globalHtmlCss;

		#endregion

		#region ValidFileName-Patterns

		/// <summary>
		/// Gets the regex characters group for valid file name characters.
		/// </summary>
		public static string ValidFileNameCharactersGroup
		{
			get { return @"[a-zA-Z_0-9%$\{\}\-\.\+!\\\(\),]"; }
		}

		/// <summary>
		/// Gets the regex characters group for invalid file name characters.
		/// </summary>
		public static string InvalidFileNameCharactersGroup
		{
			get { return @"[^a-zA-Z_0-9%$\{\}\-\.\+!\\\(\),]"; }
		}

		#endregion


		#region Regex Style Constraction

		/// <summary>
		/// "?" and "*" are first swapped for marker tokens so escaping leaves them alone, then
		/// turned into "." and a lazy "(?:.*?)". "#" becomes "[0-9]" after escaping. For example,
		/// "a*.t?t" becomes "a(?:.*?)\.t.t". The result is not anchored.
		/// </summary>
		public static string ConvertDosWildcardsToRegex(string pattern)
		{
			// ?		any character
			// *		zero or more characters
			// #		0-9

			if (string.IsNullOrEmpty(pattern))
				return pattern;

			pattern = pattern.Replace("?", ":d7d9f52ead4f11db96df005056c00008:");
			pattern = pattern.Replace("*", ":ef2730d1ad4f11db96df005056c00008:");
			pattern = Zeta.EnterpriseLibrary.Tools.StringHelper.EscapeRXCharacters(pattern, new char[0]);
			pattern = pattern.Replace(":d7d9f52ead4f11db96df005056c00008:", ".");
			pattern = pattern.Replace("#", @"[0-9]");
			pattern = pattern.Replace(":ef2730d1ad4f11db96df005056c00008:", @"(?:.*?)");

			return pattern;
		}

		/// <summary>
		/// Escapes a RX Backref
		/// </summary>
		/// <param name="s">String to escape.</param>
		/// <returns>Escaped RX Backref string.</returns>
		public static string EscapeRXBackRef(string s)
		{
			// Only "$" is escaped. This is for text used as a Regex replacement string, not as a
			// pattern.
			s = s.Replace("$", "$$");

			return s;
		}

		#endregion

		#region Regex-Group-Service

		public static List<Group> GetEffectiveMatchGroups(Match match)
		{
			var groups = new List<Group>();

			if (match != null && match.Success)
			{
				foreach (Group matchGroup in match.Groups)
				{
					if (matchGroup.Success)
					{
						groups.Add(matchGroup);
					}
				}
			}

			return groups;
		}

		#endregion

		#region Format-Service

		/// <summary>
		/// Getting the date and time in local format only for valid dates (not min and max).
		/// Otherwise null will be returned.
		/// </summary>
		/// <returns>Returns the date and time with local format or null</returns>
		public static string FormatDateAndTime(DateTime value)
		{
			if (DBObjectBase.IsDateValid(value))
				return string.Format("{0} {1}", value.ToShortDateString(), value.ToShortTimeString());

			return null;
		}

		/// <summary>
		/// Getting the date only in local format for valid dates (not min and max).
		/// Otherwise null will be returned.
		/// 
		/// Time will be ignored.
		/// </summary>
		/// <returns>Returns the date only with local format or null</returns>
		public static string FormatDateOnly(DateTime value)
		{
			if (DBObjectBase.IsDateValid(value))
				return value.ToShortDateString();

			return null;
		}

		/// <summary>
		/// Getting the time only in local format for valid dates (not min and max).
		/// Otherwise null will be returned.
		/// 
		/// Date will be ignored.
		/// </summary>
		/// <returns>Returns the time only with local format or null</returns>
		public static string FormatTimeOnly(DateTime value)
		{
			if (DBObjectBase.IsDateValid(value))
				return value.ToShortTimeString();

			return null;
		}

		#endregion

		#region IsValidObjectID

		/// <summary>
		/// Testet einen String auf Gueltigkeit anhand der Konvention:
		///  - fuehrende Letter oder _
		///  - Letter, Digit oder _
		///  - kein Leerzeichen
		/// </summary>
		/// <param name="objectID"></param>
		/// <returns></returns>
		public static bool IsValidObjectID(string objectID)
		{
			// Throws on a null objectID. An empty string fails because the pattern requires at
			// least one character.
			bool isValid = Regex.IsMatch(objectID, _validObjectIDPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

			return isValid;
		}

		/// <summary>
		/// Testet einen String auf Gueltigkeit anhand der Konvention:
		///  - fuehrende Letter oder _
		///  - Letter, Digit oder _
		///  - kein Leerzeichen
		///  Zusaetlich koennen weitere Buchstaben als gltig erachtet werden.
		/// </summary>
		/// <param name="objectID"></param>
		/// <param name="additionalValidChars"></param>
		/// <returns></returns>
		public static bool IsValidObjectID(string objectID, params char[] additionalValidChars)
		{
			if (additionalValidChars != null)
			{
				foreach (char validChar in additionalValidChars)
				{
					// Each extra character is mapped to "_", which the pattern already accepts, so
					// it passes the check.
					objectID = objectID.Replace(validChar, '_');
				}
			}

			return IsValidObjectID(objectID);
		}

		#endregion

		#region StripHtmlEntities

		/// <summary>
		/// Removes HTML entities.
		/// </summary>
		/// <param name="html"></param>
		/// <returns></returns>
		public static string StripHtmlEntities(string html)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			html = html.Replace("&nbsp;", " ");

			return Regex.Replace(html, @"&\w+;", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		}

		#endregion

		#region StripHtmlTags

		/// <summary>
		/// Removes all HTML tags.
		/// </summary>
		/// <param name="html"></param>
		/// <returns></returns>
		public static string StripHtmlTags(string html)
		{
			return StripHtmlTags(html, null);
		}

		/// <summary>
		/// Entfernt alle HTML-Tags bis auf diejenigen aus dem uebergebenen Parameterarray.
		/// </summary>
		/// <param name="html">Der Pruefstring.</param>
		/// <param name="validTags">Parameterarray mit den Tags, die nicht entfernt werden sollen.
		/// 
		/// Die Tags muessen ohne Slash nach einander Semikolon-getrennt uebergeben werden.
		/// Sprich: ["A;IMG;BODY;"]. Diese Tags werden dann nicht weggefiltert.</param>
		/// <returns>Gibt den uebergebenen Pruefstring ohne die invaliden Tags zurueck.</returns>
		public static string StripHtmlTags(string html, params string[] validTags)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			// pos counts open "<" minus ">", so nested angle brackets stay hidden until depth
			// returns to 0. Inside a kept tag every character is copied.
			StringBuilder sb = new StringBuilder(108);
			int pos = 0;
			bool isValidTag = false;

			for (int i = 0; i < html.Length; i++)
			{
				if (html[i] == '<')
				{
					pos++;
					// Each "<" re-evaluates whether the tag is kept. validTags entries must be
					// uppercase and end in ";", for example "IMG;".
					isValidTag = getHtmlTag(html, i, validTags);
				}
				else if (html[i] == '>' && pos > 0)
				{
					pos--;
					if (!isValidTag)
						continue;
				}

				if (pos == 0 || isValidTag)
					sb.Append(html[i]);
			}

			string ret = sb.ToString();

			// Attribute removal runs on the already stripped text, so it also affects tags that
			// were kept.
			ret = StripIllegalCode(ret);

			return ret;
		}

		#endregion

		#region MakeValid-Funktionen
		/// <summary>
		/// Wandelt einen beliebigen String in einen gueltigen Bezeichner gemaess der Konvention:
		///  - fuehrende Letter
		///  - Letter, Digit oder _
		///  - kein Leerzeichen oder _
		/// und Ersetzung von deutschen Umlauten.
		/// 
		/// Ungueltige Zeichen werden mit _ ersetzt
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string MakeValidObjectID(string name)
		{
			return MakeValidObjectID(name, "_");
		}

		/// <summary>
		/// Wandelt einen beliebigen String in einen gueltigen Bezeichner gemaess der Konvention:
		///  - fuehrende Letter
		///  - Letter, Digit oder _
		///  - kein Leerzeichen oder _
		/// und Ersetzung von deutschen Umlauten.
		/// 
		/// Ungueltige Zeichen werden mit _ ersetzt
		/// 
		/// Leerzeichen koennen auch direkt als _ zugelassen werden
		/// </summary>
		/// <param name="name"></param>
		/// <param name="replaceCharacter"></param>
		/// <returns></returns>
		public static string MakeValidObjectID(string name, string replaceCharacter)
		{
			if (string.IsNullOrEmpty(name))
				return name;

			string validName = name;

			// Umlauts are expanded before the invalid-character regex, so "Ä" becomes "Ae" rather
			// than "_".
			validName = validName.Replace("Ä", "Ae");
			validName = validName.Replace("Ö", "Oe");
			validName = validName.Replace("Ü", "Ue");
			validName = validName.Replace("ß", "ss");
			validName = validName.Replace("ä", "ae");
			validName = validName.Replace("ö", "oe");
			validName = validName.Replace("ü", "ue");

			Regex invalidChars = new Regex(_invalidObjectIDPattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

			StringBuilder sb = new StringBuilder(invalidChars.Replace(validName, replaceCharacter));

			for (int i = 0; i < sb.Length; i++)
			{
				// A second pass turns anything the file-name rule rejects into "-". This includes
				// non-ASCII word characters the regex \w allowed, such as "é".
				if (!isValidFileNameChar(sb[i]))
					sb[i] = '-';
			}

			return sb.ToString();
		}

		/// <summary>
		/// Konvertiert die uebergebene Zeichenfolge in einen gueltigen Dateinamen.
		/// </summary>
		/// <param name="folderName">Ungueltiger Ursprungsname.</param>
		/// <returns>Gueltiger Name.</returns>
		public static string MakeValidFileName(string folderName)
		{
			return MakeValidFileName(folderName, '_');
		}

		public static string MakeValidFileName(string fileName, char replaceCharacter)
		{
			return MakeValidFileName(fileName, replaceCharacter, null);
		}

		public static string MakeValidFileName(string fileName, char[] additionalValidChars)
		{
			return MakeValidFileName(fileName, '_', additionalValidChars);
		}


		public static string MakeValidFileName(string fileName, char replaceCharacter, char[] additionalValidChars)
		{
			// Null or empty input throws NullReferenceException instead of returning, unlike most
			// helpers here.
			if (string.IsNullOrEmpty(fileName))
				throw new NullReferenceException();

			List<char> characterList = additionalValidChars == null || additionalValidChars.Length <= 0
			                           	? null
			                           	: new List<char>(additionalValidChars);
			StringBuilder sb = new StringBuilder(fileName);
			for (int i = 0; i < sb.Length; i++)
			{
				if (!isValidFileNameChar(sb[i], characterList))
					sb[i] = replaceCharacter;
			}

			return sb.ToString();
		}

		#endregion

		#region IsValidFileName

		public static bool IsValidFileName(string fileName)
		{
			return IsValidFileName(fileName, null);
		}

		public static bool IsValidFileName(string fileName, char[] additionalValidChars)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;

			List<char> characterList = additionalValidChars == null || additionalValidChars.Length <= 0
			                           	? null
			                           	: new List<char>(additionalValidChars);
			foreach (char ch in fileName)
			{
				if (!isValidFileNameChar(ch, characterList))
					return false;
			}

			return true;
		}

		#endregion

		#region Escape Sequences

		public static string ConvertLiteralsToEscapes(string text)
		{
			string escapeValue = text;

			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\a", "$1\a");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\b", "$1\b");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\f", "$1\f");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\n", "$1\n");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\r", "$1\r");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\t", "$1\t");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\v", "$1\v");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\'", "$1\'");
			escapeValue = Regex.Replace(escapeValue, @"(?<!\\)((?:\\\\)*)\\""", "$1\"");
			// The double backslash is handled last; the sequences above skip a backslash that is
			// itself escaped, such as "\\n".
			escapeValue = escapeValue.Replace(@"\\", @"\");

			return escapeValue;
		}

		public static string ConvertEscapesToLiterals(string text)
		{
			string literalValue = text;

			// Backslashes are doubled first so that the escapes added afterwards are not doubled
			// again.
			literalValue = literalValue.Replace(@"\", @"\\");
			literalValue = literalValue.Replace("\a", @"\a");
			literalValue = literalValue.Replace("\b", @"\b");
			literalValue = literalValue.Replace("\f", @"\f");
			literalValue = literalValue.Replace("\n", @"\n");
			literalValue = literalValue.Replace("\r", @"\r");
			literalValue = literalValue.Replace("\t", @"\t");
			literalValue = literalValue.Replace("\v", @"\v");
			literalValue = literalValue.Replace("\'", @"\'");
			literalValue = literalValue.Replace("\"", "\\\"");

			return literalValue;
		}

		/// <summary>
		/// Stellt fest, ob der String ein gueltiger Bezeichner ist anhand des Regex:
		/// [a-zA-Z_][a-zA-Z0-9_]*
		/// </summary>
		/// <param name="text">String to examine.</param>
		/// <returns></returns>
		public static bool IsValidIdentifier(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;

			char ch = text[0];
			// The numbers are ASCII codes: 97–122 is a–z, 65–90 is A–Z, 95 is "_", and 48–57 is
			// 0–9. Non-ASCII letters are rejected.
			if ((ch < 97 || ch > 122) && (ch < 65 || ch > 90) && (ch != 95))
			{
				return false;
			}
			for (int i = 1; i < text.Length; i++)
			{
				ch = text[i];
				if (((ch < 97 || ch > 122) && (ch < 65 || ch > 90)) && ((ch < 48 || ch > 57) && (ch != 95)))
				{
					return false;
				}
			}
			return true;
		}

		public static bool IsValidUrlParamString(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
				return true;
			}
			// Separator and encoding characters are removed before the identifier check. For
			// example, "a=b&c" is checked as "abc".
			string paramName = s.Trim();
			paramName = paramName.Replace("?", "");
			paramName = paramName.Replace("&", "");
			paramName = paramName.Replace("%", "");
			paramName = paramName.Replace("=", "");
			paramName = paramName.Replace("-", "");
			paramName = paramName.Replace("+", "");

			return IsValidIdentifier(paramName);
		}

		/// <summary>
		/// Returns a well formed URL from a given one.
		/// 
		/// Returned values:
		/// - null or empty: null.
		/// - with "scheme://" in it or starting with "news:" or "mailto:": input string.
		/// - starting with "www.": prefixed with "http://".
		/// - containing "@": prefixed with "mailto:".
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		public static string GetWellFormedUrl(string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;

			string realUrl = url.ToLowerInvariant();

			// IndexOf("://") <= 0 also treats a leading "://" as having no scheme.
			if (realUrl.IndexOf("://") <= 0 && realUrl.IndexOf("news:") != 0 && realUrl.IndexOf("mailto:") != 0)
			{
				// without ://

				if (realUrl.IndexOf("www.") == 0)
				{
					// prefix with http://
					url = "http://" + url;
				}
				else if (realUrl.IndexOf("@") > 0)
				{
					// prefix with mailto:
					url = "mailto:" + url;
				}
			}

			return url;
		}

		#endregion

		public static bool IsValidDirectoryName(string name, params char[] additionalValidChars)
		{
			// Empty means root, so it is valid. Unlike file names, "{" and "}" are not allowed
			// here.
			if (string.IsNullOrEmpty(name))
				return true; // No name means root.

			List<char> validChars = new List<char>();
			if (additionalValidChars != null)
			{
				validChars.AddRange(additionalValidChars);
			}

			for (int i = 0; i < name.Length; i++)
			{
				char ch = name[i];

				if ((ch < 97 || ch > 122) && (ch < 65 || ch > 90) && (ch < 48 || ch > 57))
				{
					// "/" is allowed only as the first character. Any other "/" or "\" falls
					// through to the extra characters or is rejected.
					if (ch == '/' && i == 0)
						continue; // Leading Slash allowed

					switch (ch)
					{
						case '$':
						case '-':
						case '_':
						case '.':
						case '+':
						case '!':
						case '\'':
						case '(':
						case ')':
						case ',':
							// Valied
							break;
						default:
							if (validChars.Count > 0 && validChars.Contains(ch))
							{
								break;
							}

							return false; // Invalid
					}
				}
			}

			return true;
		}

		public static string CorrectLineBreaks(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			// Sicherstellen, dass vorhandene CR-LF-Kombis nicht verdoppelt werden.
			value = value.Replace("\r\n", "\n");
			// After CRLF pairs are collapsed, lone CR is normalized too, so every break ends up as
			// CRLF exactly once.
			value = value.Replace("\r", "\n");
			value = value.Replace("\n", "\r\n");

			return value;
		}

		public static string CheckEscapeForNestedCDataSection(string text)
		{
			if (string.IsNullOrEmpty(text) || !text.Contains("]]>"))
				return text;

			// The marker "}}>" is reversed by CheckUnescapeForNestedCDataSection. Text that
			// already contains "}}>" does not round-trip.
			return text.Replace("]]>", "}}>");
		}

		public static object CheckUnescapeForNestedCDataSection(string text)
		{
			if (string.IsNullOrEmpty(text) || !text.Contains("}}>"))
				return text;

			return text.Replace("}}>", "]]>");
		}

		private static bool getHtmlTag(string html, int pos, ICollection<string> tags)
		{
			StringCollection tagsCol = new StringCollection();
			if (tags != null && tags.Count > 0)
			{
				tagsCol.AddRange(tags);
			}

			pos++;

			if (pos >= html.Length)
				return false;

			// Uppercasing the whole string happens on every "<", so tag matching ignores case.
			html = html.ToUpper();

			while (pos < html.Length
				   && (html[pos] == ' ' || html[pos] == '\n' || html[pos] == '\r' || html[pos] == '\t'))
			{
				pos++;
			}

			string tag = string.Empty;

			while (pos < html.Length 
				   && html[pos] != ' ' && html[pos] != '\n' && html[pos] != '\r' && html[pos] != '\t' && html[pos] != '>')
			{
				tag += html[pos++];
			}

			// A leading "/" is dropped so a closing tag matches the same entry as its opening tag.
			if (tag.IndexOf('/') == 0)
				tag = tag.Substring(1, tag.Length - 1);

			tag += ';';

			return tagsCol.IndexOf(tag) >= 0;
		}

		/// <summary>
		/// Entfernt alle ungueltigen Tags aus der uebergebenen Zeichenfolge.
		/// </summary>
		/// <param name="html">Zu pruefende Zeichenfolge.</param>
		/// <returns>Zeichenfolge ohne ungueltige Tags.</returns>
		private static string StripIllegalCode(string html)
		{
			if (string.IsNullOrEmpty(html))
				return html;

			string[] illegalParam = new string[] { "STYLE=", "CLASS=" };
			string upperRet = html.ToUpper();

			for (int i = 0; i < illegalParam.Length; i++)
			{
				int startPos = upperRet.IndexOf(illegalParam[i]);

				while (startPos >= 0)
				{
					// A quoted value is removed up to and including its closing quote. An unquoted
					// one is removed up to, but not including, the next ">".
					char sep = startPos + illegalParam[i].Length < upperRet.Length ? upperRet[startPos + illegalParam[i].Length] : '>';
					int fakt = 1;

					if (sep == '"')
					{
						// nothing to do
					}
					else if (sep == '\'')
					{
						// nothing to do
					}
					else
					{
						sep = '>';
						fakt = 0;
					}

					int endPos = upperRet.IndexOf(sep, startPos + illegalParam[i].Length + fakt);

					// The removal is cut from the original-case string, and the uppercase copy is
					// rebuilt so the indexes stay aligned.
					html = html.Substring(0, startPos) + (endPos < 0 ? string.Empty : html.Substring(endPos + fakt));
					upperRet = html.ToUpper();

					startPos = upperRet.IndexOf(illegalParam[i]);
				}
			}

			return html;
		}

		private static bool isValidFileNameChar(char ch)
		{
			return isValidFileNameChar(ch, null);
		}

		private static bool isValidFileNameChar(char ch, ICollection<char> additionalValidChars)
		{
			// The numeric ranges are ASCII a–z, A–Z and 0–9. Everything else must be in the list
			// below or in the extra characters.
			if ((ch < 97 || ch > 122) && (ch < 65 || ch > 90) && (ch < 48 || ch > 57))
			{
				switch (ch)
				{
					case '$':
					case '-':
					case '_':
					case '.':
					case '+':
					case '!':
					case '\'':
					case '(':
					case ')':
					case '{':
					case '}':
					case ',':
						// Valied
						break;
					default:
						if (additionalValidChars != null && additionalValidChars.Count > 0 && additionalValidChars.Contains(ch))
							break;

						return false; // Invalid
				}
			}

			return true;
		}

	}
}
