/*
 * Turns strings into typed values: Version goes through Version.TryParse, and every other type
 * goes through its TypeDescriptor converter.
 */
using System;
using System.ComponentModel;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    internal static class ConvertHelper
    {
        public static Version ToVersion(this string input) => Convert<Version>(input);

        public static T Convert<T>(string input)
        {
            // Null or empty input yields default(T): null for Version and 0 for int.
            if (string.IsNullOrEmpty(input))
            {
                return default(T);
            }

            if (typeof(T) == typeof(Version))
            {
                // "1.2.3" becomes Version 1.2.3, while "abc" yields null instead of throwing.
                return (T)(object)(Version.TryParse(input, out Version v)
                    ? v
                    : null);
            }

            var converter = TypeDescriptor.GetConverter(typeof(T));
            if (converter != null && input != null)
            {
                // Unlike the Version branch, a bad string can throw here; "x" converted to int
                // raises an exception from the converter.
                return (T)converter.ConvertFromString(input);
            }

            return default(T);
        }
    }
}
