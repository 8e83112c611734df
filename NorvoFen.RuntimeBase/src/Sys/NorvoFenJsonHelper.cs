/*
 * Static helpers that check, unescape, convert and compare JSON, mostly through Newtonsoft.Json;
 * only CloneAsJson uses System.Text.Json. Every IsValidJson overload, for a file or a string, ends
 * in the private string check, which reports a rejection through an out exception instead of
 * throwing. CheckUnescapeJson calls Regex.Unescape repeatedly for as long as NeedsUnescape still
 * finds a backslash escape. GetRealTypedForJson and GetStringFromRealType turn strings into typed
 * values and back, using invariant culture. The class has no fields, so no state is shared between
 * calls.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBase.Sys
{
    public static class NorvoFenJsonHelper
    {
        public static string? EscapeForJsonPath(string? s)
        {
            // Only single quotes get a backslash, so O'Brien becomes O\'Brien. Null and empty
            // input come back unchanged.
            return string.IsNullOrEmpty(s) ? s : s?.Replace("'", "\\'");
        }

        public static bool IsValidJson(FileInfo jsonFile)
        {
            return IsValidJson(jsonFile, out _);
        }

        public static bool IsValidJson(FileInfo jsonFile, out Exception? parseError)
        {
            // A missing file does not throw: it returns false and puts a newly built exception in
            // parseError, the same shape as a parse failure.
            if (jsonFile.SafeExists())
            {
                string? json = jsonFile.ReadAllText();
                return IsValidJson(json, out parseError);
            }

            parseError = new Exception($"JSON-Datei „{jsonFile.Name}“ existiert nicht.");
            return false;
        }

        public static bool IsValidJson(string? json)
        {
            return IsValidJson(json, out _);
        }

        /// <summary>
        /// This is the worker behind every public overload. It does not throw, and on success
        /// parseError is null.
        /// </summary>
        private static bool IsValidJson(string? json, out Exception? parseError)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                parseError = new Exception("JSON-Zeichenfolge ist leer.");
                return false;
            }

            json = json.Trim();

            // Only trimmed text wrapped in matching braces or matching brackets goes on to
            // parsing. Bare scalars such as 42 or "text", which JToken.Parse would accept, are
            // rejected here.
            if (json.StartsWith('{') && json.EndsWith('}') || // For object
                json.StartsWith('[') && json.EndsWith(']')) // For array
            {
                try
                {
                    // The parsed token is thrown away, because only whether parsing succeeds
                    // matters.
                    _ = JToken.Parse(json);
                    parseError = null;
                    return true;
                }
                catch (JsonReaderException jex)
                {
                    parseError = jex;
                    //Exception in parsing json
                    return false;
                }
                catch (Exception ex) //some other exception
                {
                    parseError = ex;
                    return false;
                }
            }

            parseError = new Exception("JSON-Anfang und/oder -Ende ist nicht in Klammern „{}“ oder '[]' eingeschlossen.");
            return false;
        }

        public static string? CheckUnescapeJson(string? json)
        {
            int iterations = 0;
            // Each pass removes one layer of escaping. For example, {\\\"a\\\":1} becomes
            // {\"a\":1} after the first pass and {"a":1} after the second, and then the loop stops
            // because no backslash is left.
            while (!string.IsNullOrWhiteSpace(json) && NeedsUnescape(json))
            {
                json = System.Text.RegularExpressions.Regex.Unescape(json);
                iterations++;

                // Sicherheitshalber eine Begrenzung der Schleifendurchläufe
                if (iterations > 1000)
                {
                    throw new Exception("JSON-Entschlüsselungsschleife läuft zu lange.");
                }
            }
            return json;
        }

        /// <summary>
        /// Prüft, ob der JSON-String noch entschlüsselt werden muss.
        /// </summary>
        public static bool NeedsUnescape(string? input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return false;

            // Typische entschlüsselbare Zeichen als Rohtext:
            // \", \n, \r, \t, \\
            for (int i = 0; i < input.Length - 1; i++)
            {
                if (input[i] == '\\')
                {
                    var next = input[i + 1];
                    if (next == '"' || next == 'n' || next == 'r' || next == 't' || next == '\\')
                        return true;
                }
            }

            return false;
        }

        public static string? XmlToJson(XmlDocument doc)
        {
            return JsonConvert.SerializeXmlNode(doc);
        }

        /// <summary>
        /// Newtonsoft builds the XML document from a JSON object that must have a single root
        /// property to become the document element.
        /// </summary>
        public static XmlDocument? JsonToXml(string json)
        {
            return JsonConvert.DeserializeXmlNode(json);
        }

        /// <summary>
        /// Converts a string value to a typed value for JSON:
        /// - number (int, double)
        /// - boolean
        /// - date
        /// - string
        /// - null
        /// Uses culture-independent parsing for numbers to avoid comma decimals.
        /// </summary>
        /// <param name="value">The input string to convert.</param>
        /// <returns>A typed value, or the input string if no other type matches.</returns>
        public static object? GetRealTypedForJson(string? value)
        {
            // Null and empty both map to null, so an empty string never comes back as a string
            // value.
            if (string.IsNullOrEmpty(value))
                return null;

            // The order of tests decides the type. A value the integer test accepts never reaches
            // the double, boolean or date test, and a value no test accepts is returned as the
            // original string.
            if (ConvertHelper.IsInt32(value, CultureInfo.InvariantCulture))
                return ConvertHelper.ToInt32(value, CultureInfo.InvariantCulture);

            if (ConvertHelper.IsDouble(value, CultureInfo.InvariantCulture, NumberStyles.Float))
                return ConvertHelper.ToDouble(value, CultureInfo.InvariantCulture, NumberStyles.Float);

            if (ConvertHelper.IsBoolean(value, CultureInfo.InvariantCulture))
                return ConvertHelper.ToBoolean(value, CultureInfo.InvariantCulture);

            if (ConvertHelper.IsDateTime(value, CultureInfo.InvariantCulture))
                return ConvertHelper.ToDateTime(value, CultureInfo.InvariantCulture);

            return value;
        }

        public static string? GetStringFromRealType(object? value)
        {
            if (value == null)
                return null;

            // A JValue is unwrapped to its raw value, so the tests below see the number, boolean
            // or date rather than the wrapper. A JValue that holds JSON null gives null.
            if (value is JValue jValue)
                value = jValue.Value;

            if (value == null)
                return null;
            if (ConvertHelper.IsInt32(value, CultureInfo.InvariantCulture))
                return ConvertHelper.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

            if (ConvertHelper.IsDouble(value, CultureInfo.InvariantCulture, NumberStyles.Float))
                return ConvertHelper.ToDouble(value, CultureInfo.InvariantCulture, NumberStyles.Float).ToString(CultureInfo.InvariantCulture);

            // Lower-casing yields true or false, which match the JSON literals, instead of the
            // True or False that bool.ToString produces.
            if (ConvertHelper.IsBoolean(value, CultureInfo.InvariantCulture))
                return ConvertHelper.ToBoolean(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture).ToLowerInvariant();

            if (ConvertHelper.IsDateTime(value, CultureInfo.InvariantCulture))
                return ConvertHelper.ToDateTime(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);

            return value.ToString();
        }

        public static JObject? GetJObject(object? data)
        {
            // Only a JObject or a string gives a result. A string goes through JObject.Parse,
            // which throws for invalid JSON or for a non-object such as an array. Any other input
            // type gives null.
            return data switch
            {
                null => null,
                JObject jObject => jObject,
                string json => JObject.Parse(json),
                _ => null
            };
        }

        public static string? AsJsonString(JToken? jToken)
        {
            if (jToken == null)
                return null;

            using StringWriter sw = new StringWriter();
            using JsonTextWriter jw = new JsonTextWriter(sw);

            // A JsonTextWriter with default settings writes compact JSON without indentation.
            jToken.WriteTo(jw);
            return sw.ToString();
        }

        public static bool EqualsAsJson(object a, object b)
        {
            if (a == null && b == null)
                return true;
            if (a == null || b == null)
                return false;

            // Equality compares the default Newtonsoft serialization text, so both objects must
            // serialize their members in the same order. For example, two dictionaries with the
            // same entries inserted in a different order compare unequal.
            string jsonA = JsonConvert.SerializeObject(a);
            string jsonB = JsonConvert.SerializeObject(b);

            return jsonA == jsonB;
        }

        /// <summary>
        /// Clones an object by serializing and deserializing it as JSON.
        /// Always uses System.Text.Json. No Newtonsoft variants.
        /// </summary>
        public static T? CloneAsJson<T>(T? source, JsonSerializerOptions? opts = null)
        {
            // Null input returns default(T) without serializing. The copy holds only what
            // System.Text.Json writes and reads back under opts, so members it skips keep their
            // default values in the clone.
            if (source == null)
                return default;
            string json = System.Text.Json.JsonSerializer.Serialize(source, opts);
            T? clone = System.Text.Json.JsonSerializer.Deserialize<T>(json, opts);
            return clone;
        }
    }
}
