/*
 * Turns a StringDictionary into one "key=value" line per entry and back, escaping line breaks in
 * values so each entry stays on one line.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
    internal static class DictionarySerializationHelper
    {
        public static String Serialize(StringDictionary dic)
        {
            var strBuilder = new StringBuilder();

            foreach (String key in dic.Keys)
            {
                strBuilder.Append(key);
                strBuilder.Append('=');
                // Null values are written as empty, so they come back as empty strings.
                strBuilder.AppendLine(makeSingleLine(dic[key] ?? String.Empty));
            }

            return strBuilder.ToString();
        }

        public static StringDictionary Deserialize(String ser)
        {
            var dic = new StringDictionary();

            // Any non-empty output of Serialize ends with a line break, so a string without one is
            // treated as holding no entries and gives an empty dictionary.
            if (!String.IsNullOrEmpty(ser) && ser.Contains(Environment.NewLine))
            {
                String[] lines = ser.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
                foreach (String line in lines)
                {
                    // Only the first '=' separates key from value, so a value may contain '='.
                    String[] parts = line.Split(new[] {'='}, 2);

                    // Split with a count of 2 returns one or two parts, so this check does not fail.
                    if (parts.Length < 1 || parts.Length > 2)
                    {
                        throw new Exception(String.Format("Unable to deserialize line '{0}'.", line));
                    }
                    if (parts.Length == 1)
                    {
                        // A line with no '=' yields that key with an empty value.
                        dic[parts[0]] = String.Empty;
                    }
                    else if (parts.Length == 2)
                    {
                        dic[parts[0]] = makeMultiLine(parts[1]);
                    }
                }
            }

            return dic;
        }

        private static String makeSingleLine(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }

            // The order matters: CRLF becomes one \n before a lone CR is handled, then each \n
            // becomes a backslash followed by n, so "a\r\nb" becomes a, backslash, n, b.
            text = text.Replace("\r\n", "\n");
            text = text.Replace("\r", "\n");
            text = text.Replace("\n", "\\n");

            return text;
        }

        private static String makeMultiLine(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return text;
            }

            // Escaped breaks come back as Environment.NewLine, so an original CR, LF or CRLF
            // returns in the platform form.
            return text.Replace("\\n", System.Environment.NewLine);
        }
    }
}
