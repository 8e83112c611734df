using System;
using System.Collections.Specialized;
using System.Text;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.StylesCaching {

    internal static class DictionarySerializationHelper  {

        /// <summary>
        /// Serializes the specified string dictionary. <br/>
        /// Format: <br/>
        /// NAME = VALUE <br />
        /// NAME = VALUE
        /// </summary>
        /// <param name="dic">The string dictionary.</param>
        public static string Serialize(StringDictionary dic) {
            var sb = new StringBuilder();
            // Output is one "key=value" line per entry, ending with the platform newline. Line
            // breaks inside values become a literal backslash-n so each entry stays on one line. A
            // null value is written as empty.
            foreach (string key in dic.Keys) {
                sb.Append(key);
                sb.Append('=');
                sb.AppendLine(makeSingleLine(dic[key] ?? string.Empty));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes the specified ser. <br/>
        /// Format: <br/>
        /// NAME = VALUE <br />
        /// NAME = VALUE
        /// </summary>
        /// <param name="ser">The ser.</param>
        public static StringDictionary Deserialize(string ser) {
            var dic = new StringDictionary();
            // Text with no platform newline yields an empty dictionary, even with one entry;
            // Serialize always appends a newline, so its own output passes this check.
            if (!string.IsNullOrEmpty(ser) && ser.Contains(Environment.NewLine)) {
                string[] lines = ser.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines) {
                    // Only the first '=' separates key from value, so a value may itself contain '='.
                    // Serialize does not escape '=', so keys containing '=' do not round-trip.
                    string[] entry = line.Split(new[] {'='}, 2);
                    if ((entry.Length < 1) || (entry.Length > 2)) {
                        throw new Exception(string.Format("Unable to deserialize line '{0}'.", line));
                    }
                    if (entry.Length == 1) {
                        // Split always returns at least one element, so the length-1 case is a
                        // line with no '=' and is stored as an empty value.
                        dic[entry[0]] = string.Empty;
                    } else if (entry.Length == 2) {
                        dic[entry[0]] = makeMultiLine(entry[1]);
                    }
                }
            }
            return dic;
        }

        private static string makeSingleLine(string text) {
            if (string.IsNullOrEmpty(text)) return text;
            text = text.Replace("\r\n", "\n");
            text = text.Replace("\r", "\n");
            text = text.Replace("\n", "\\n");
            return text;
        }

        private static string makeMultiLine(string text) {
            if (string.IsNullOrEmpty(text)) return text;
            // Any literal backslash-n in the original text also becomes a newline. For example, a
            // stored "C:\new" comes back split across two lines.
            return text.Replace("\\n", Environment.NewLine);
        }
    }

}
