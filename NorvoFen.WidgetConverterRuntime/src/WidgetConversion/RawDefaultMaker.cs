/*
 * Parses the raw defaults text of an article style into a JSON object keyed by the names on its
 * lines. A line like "width := 10" adds a single text value, a value with hash marks adds an
 * array, and items with a double colon inside that array become one-property objects.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using NorvoFen.ToolsConverterRuntime.Tools;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    static class RawDefaultMaker
    {
        /// <summary>
        /// The line separator is the platform's newline. Text with Windows line breaks split on a
        /// bare newline keeps a carriage return at each line end, which the later Trim removes from
        /// names and values.
        /// </summary>
        public static readonly string SimpleArraySeparator = Environment.NewLine;
        public const string PairSeparator = ":=";
        public const string ValueItemsSeparator = "::";
        public const string ValueItemPairSeparator = "#";

        public static JToken MakeRawDefaults(string rawDefaults)
        {
            // Source format: Pairs separated by SimpleArraySeparator, key and value separated by PairSeparator
            //                ValueItem, '#' is the separator for items and '::' is the seperator, when mapping is in use.
            //                Mapping means: NameInDatabase[::NameOnPage]
            JObject result = new JObject();
            if (!string.IsNullOrEmpty(rawDefaults))
            {
                // Blank lines are skipped, and a null or empty input gives an empty object.
                var pairs = rawDefaults.Split(new[] { SimpleArraySeparator }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var pair in pairs)
                {
                    var parts = pair.Split(new[] { PairSeparator }, StringSplitOptions.None);
                    // Lines without exactly one := are dropped, so "a:=b:=c" splits into three
                    // parts and adds nothing. Repeating a name throws, because JObject.Add rejects
                    // duplicates.
                    if (parts.Length == 2)
                    {
                        string name = (parts[0] ?? string.Empty).Trim();
                        string value = (parts[1] ?? string.Empty).Trim();
                        if (value.Contains(ValueItemPairSeparator))
                        {
                            // Example: "s#m#l" gives a three-item array, and "x#" gives a one-item
                            // array because empty pieces are removed.
                            var subparts = value.Split(new[] { ValueItemPairSeparator }, StringSplitOptions.RemoveEmptyEntries);
                            JArray array = new JArray();
                            foreach (var subpart in subparts)
                            {
                                if (subpart.Contains(ValueItemsSeparator))
                                {
                                    var subsubparts = subpart.Split(new[] { ValueItemsSeparator }, StringSplitOptions.None);
                                    // Example: "a::Alpha#b::Beta" gives two objects keyed a and b.
                                    // An item like "a::b::c" has three parts and is dropped.
                                    if (subsubparts.Length == 2)
                                    {
                                        string pairName = (subsubparts[0] ?? string.Empty).Trim();
                                        string pairValue = (subsubparts[1] ?? string.Empty).Trim();
                                        array.Add(new JObject(new JProperty(pairName, JsonHelper.GetRealTypedForJson(pairValue))));
                                    }
                                }
                                else 
                                {
                                    // Unlike object items, plain items are not trimmed, so "s # m"
                                    // yields "s " and " m" before typing.
                                    array.Add(new JValue(JsonHelper.GetRealTypedForJson(subpart)));
                                }
                            } 
                            result.Add(new JProperty(name, array));
                        }
                        else
                        {
                            // Single values are stored as trimmed text without
                            // GetRealTypedForJson, so "10" stays the string "10".
                            result.Add(new JProperty(name, value));
                        }
                    }
                }
            }
            return result;
        }
    }
}
