/*
 * Replaces exceptions whose type name matches a substring with copies produced by a round trip
 * through Json.NET, which is deserialized as the base Exception type.
 */
using System;
using Newtonsoft.Json;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    public static class ExceptionHelper
    {
        public static Exception Convert(Exception x, string typeSubstringMatch)
        {
            if (x == null) { return null; }

            // The match is a case-insensitive substring of the full type name. An empty substring
            // matches every exception, and a null one throws.
            if (x.GetType().FullName?.IndexOf(typeSubstringMatch, StringComparison.InvariantCultureIgnoreCase) >= 0)
            {
                var serialized = SerializeSimple(x);
                // Deserializing as Exception means the returned object is a plain Exception, not
                // the matched type.
                return DeserializeSimple(serialized);
            }

            return x;
        }

        public static Exception DeserializeSimple(string content)
        {
            // Blank content gives an empty new Exception instead of null.
            return (string.IsNullOrWhiteSpace(content))
                  ? new Exception()
                  : JsonConvert.DeserializeObject<Exception>(content);
        }

        public static string SerializeSimple(Exception x)
        {
            return (x == null) ? string.Empty : JsonConvert.SerializeObject(x);
        }
    }
}
