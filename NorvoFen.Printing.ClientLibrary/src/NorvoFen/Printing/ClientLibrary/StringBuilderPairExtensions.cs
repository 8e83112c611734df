/*
 * Builds zpprint parameter entries in two forms. The Dictionary overloads collect typed values for
 * the JSON file that ImagePrintingManager writes, and the StringBuilder overloads append text
 * lines. String values pass through EncodeMultiLine, so line breaks become a literal backslash-n.
 * The sequence overloads number keys from 1, so prefix "p" with {"a", "b"} gives p1 and p2.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NorvoFen.Printing.MainConsole.Shared;

namespace NorvoFen.Printing.ClientLibrary
{
    internal static class StringBuilderPairExtensions
    {
        public static void AddIt(this Dictionary<string, object> sb, string key, string value)
        {
            sb.Add(key, PrintingHelper.EncodeMultiLine(value));
        }

        public static void AddIt(this Dictionary<string, object> sb, string keyPrefix, IEnumerable<string> value)
        {
            var n = 1;

            foreach (var x in value) {
                sb.Add($"{keyPrefix}{n}", PrintingHelper.EncodeMultiLine(x));
                n++;
            }
        }

        /// <summary>
        /// Booleans and floats stay typed here, so the JSON gets true or false and plain numbers.
        /// </summary>
        public static void AddIt(this Dictionary<string, object> sb, string key, bool value)
        {
            sb.Add(key, value);
        }

        public static void AddIt(this Dictionary<string, object> sb, string key, float value)
        {
            sb.Add(key, value);
        }

        // The older parameters file (PrintingManager): one "key=value" line per entry.
        public static void AddIt(this StringBuilder sb, string key, string value)
        {
            sb.Append(key).Append('=').AppendLine(PrintingHelper.EncodeMultiLine(value));
        }

        public static void AddIt(this StringBuilder sb, string keyPrefix, IEnumerable<string> value)
        {
            var n = 1;

            foreach (var x in value) {
                sb.AddIt($"{keyPrefix}{n}", x);
                n++;
            }
        }

        public static void AddIt(this StringBuilder sb, string key, bool value)
        {
            // Yields "True" or "False".
            sb.AddIt(key, value.ToString());
        }

        public static void AddIt(this StringBuilder sb, string key, float value)
        {
            // Invariant culture writes 2.5 as "2.5" on every machine, never as "2,5".
            sb.AddIt(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
