/*
 * Extension methods that read typed values from Newtonsoft.Json tokens and return a fallback when
 * the object, property or token is absent. Getters on JObject look a property up by exact name
 * and, except for the array getter, read it as a string before converting it with ConvertHelper.
 * Getters on JProperty convert its value with ToObject, and those on IEnumerable<JToken> add enum
 * parsing. AsString writes an object back out as indented JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBase.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBase.Sys.Json
{
    public static class ProducerJsonExtensions
    {
        #region JObject

        /// <summary>
        /// Unlike the other JObject getters, this matches the name ignoring case; a null object
        /// gives null.
        /// </summary>
        public static JToken? GetValueNoCase(this JObject obj, string propertyName)
        {
            return obj?.GetValue(propertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A null object or missing property gives 0; otherwise the value is read as text and
        /// conversion is left to ConvertHelper.
        /// </summary>
        public static int GetInt32(this JObject o, string name)
        {
            if (o is null)
            {
                return 0;
            }

            if (!o.TryGetValue(name, out var jt))
            {
                return 0;
            }

            return ConvertHelper.ToInt32(jt.Value<string>());
        }

        public static bool GetBool(this JObject o, string name)
        {
            if (o is null)
            {
                return false;
            }

            if (!o.TryGetValue(name, out var jt))
            {
                return false;
            }

            return ConvertHelper.ToBoolean(jt.Value<string>());
        }

        public static long GetInt64(this JObject o, string name)
        {
            if (o is null)
            {
                return 0;
            }

            if (!o.TryGetValue(name, out var jt))
            {
                return 0;
            }

            return ConvertHelper.ToInt64(jt.Value<string>());
        }

        /// <summary>
        /// Converts each element of the value to int; a null object or missing property gives an
        /// empty array, never null.
        /// </summary>
        public static int[] GetInt32Array(this JObject o, string name)
        {
            if (o is null)
            {
                return Array.Empty<int>();
            }

            if (!o.TryGetValue(name, out var jt))
            {
                return Array.Empty<int>();
            }
            return jt.Values<int>().ToArray();
        }

        public static string? GetString(this JObject o, string name)
        {
            if (o is null)
            {
                return null;
            }

            if (!o.TryGetValue(name, out var jt))
            {
                return null;
            }

            return ConvertHelper.ToString(jt.Value<string>());
        }

        /// <summary>
        /// Returns def only when the token itself is null; an existing token is always converted
        /// with ToObject&lt;string&gt;.
        /// </summary>
        public static string? GetString(this JToken? o, string? def = default)
        {
            if (o is not null)
            {
                return o.ToObject<string>();
            }

            return def;
        }

        /// <summary>
        /// A null property gives default(DateTime), that is DateTime.MinValue.
        /// </summary>
        public static DateTime GetDateTime(this JProperty? o)
        {
            return o?.Value.ToObject<DateTime>() ?? default;
        }

        public static string? GetString(this JProperty? o, string? def = default)
        {
            if (o is not null)
            {
                return o.Value.ToObject<string>();
            }

            return def;
        }

        /// <summary>
        /// The fallback covers only a null property; an existing one is always converted.
        /// </summary>
        public static int GetInt32(this JProperty? o, int def = 0)
        {
            return o?.Value.ToObject<int>() ?? def;
        }

        public static bool GetBoolean(this JProperty? o, bool def = false)
        {
            return o?.Value.ToObject<bool>() ?? def;
        }

        public static double GetDouble(this JProperty? o, double def = 0d)
        {
            return o?.Value.ToObject<double>() ?? def;
        }

        /// <summary>
        /// Returns the object as JSON indented by four spaces; a null object gives null.
        /// </summary>
        public static string? AsString(this JObject? j)
        {
            if (j is null)
            {
                return null;
            }

            var sb = new StringBuilder();

            using (var strWriter = new StringWriter(sb))
            {
                using (var writer = new JsonTextWriter(strWriter))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;

                    j.WriteTo(writer);

                    return sb.ToString();
                }
            }
        }


        #endregion JObject

        #region IEnumerable

        /// <summary>
        /// Converts the sequence with Newtonsoft's Value&lt;TU&gt; extension; a null sequence gives
        /// fallback.
        /// </summary>
        public static TU ValueLazy<TU>(this IEnumerable<JToken>? value, TU fallback = default)
        {
            if (value is not null)
            {
                return value.Value<TU>();
            }
            else
            {
                return fallback;
            }
        }

        /// <summary>
        /// TU must be an enum, which is checked at run time because the constraint only demands a
        /// struct. A null sequence or empty string gives fallback, and other text is parsed as a
        /// member name ignoring case.
        /// </summary>
        public static TU ValueLazyEnumFromString<TU>(this IEnumerable<JToken>? value, TU fallback = default)
            where TU : struct, IConvertible
        {
            if (!typeof(TU).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type.");
            }

            var str = value?.Value<string>();
            if (string.IsNullOrEmpty(str))
            {
                return fallback;
            }
            else
            {
                // Text that is neither a member name nor a number makes Enum.Parse throw.
                return (TU)Enum.Parse(typeof(TU), str, true);
            }
        }

        public static TU ValueLazyEnumFromInt<TU>(this IEnumerable<JToken>? value, TU fallback = default)
            where TU : struct, IConvertible
        {
            if (!typeof(TU).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type.");
            }

            // The string read here only tests for absence or emptiness.
            if (string.IsNullOrEmpty(value?.Value<string>()))
            {
                return fallback;
            }
            else
            {
                // The integer becomes invariant decimal text for Enum.Parse, which accepts a
                // number even when no member has that value. Example: token 3 becomes "3" and then
                // (TU)3.
                var s = value.Value<int>().ToString(System.Globalization.CultureInfo.InvariantCulture);
                return (TU)Enum.Parse(typeof(TU), s, true);
            }
        }

        #endregion IEnumerable
    }
}
