// Stand-in for the maker's Ralvenor.VoyagerLibrary: the string helpers under their older namespace (they hand on to Tools.Text.StringHelper).
namespace Ralvenor.VoyagerLibrary.Tools
{
    using System;
    using System.Text.RegularExpressions;

    public static class StringHelper
    {
        /// <summary>
        /// Compares ordinally, ignoring case. The optional comparison makes ZetaShortPaths' and ZetaLongPaths'
        /// EqualsNoCase(string, string), which compares the same way, the better match where a file imports one of them too.
        /// </summary>
        public static bool EqualsNoCase(this string one, string two, StringComparison comparison = StringComparison.OrdinalIgnoreCase) =>
            string.Equals(one, two, comparison);

        public static bool IsValidEMailAddress(string text) => Text.StringHelper.IsValidEMailAddress(text);

        public static string EscapeRXPattern(string text) => Text.StringHelper.EscapeRXPattern(text);

        public static string EscapeRXPattern(string text, char[] charactersToKeep) => Text.StringHelper.EscapeRXPattern(text, charactersToKeep);

        public static string EscapeRXReplacement(string text) => Text.StringHelper.EscapeRXReplacement(text);

        public static string SerializeToString(object value) => Text.StringHelper.SerializeToString(value);

        public static object DeserializeFromString(string text) => Text.StringHelper.DeserializeFromString(text);

        public static string Left(this string text, int length) => Text.StringHelper.Left(text, length);

        public static string EscapeRXReplacement(string text, char[] charactersToKeep) => Text.StringHelper.EscapeRXReplacement(text, charactersToKeep);

        public static RegexOptions ConvertRXOptionsFromString(string options) => Text.StringHelper.ConvertRXOptionsFromString(options);

        public static string GetEnumDescription(this Enum value) => Text.StringHelper.GetEnumDescription(value);

        public static string GetEnumDescription(this Enum value, bool nameIfNoDescription) => Text.StringHelper.GetEnumDescription(value, nameIfNoDescription);

        public static string FormatFileSize(long size) => Text.StringHelper.FormatFileSize(size);

        public static string FormatFileSize(long size, IFormatProvider provider) => Text.StringHelper.FormatFileSize(size, provider);

        public static string EncryptString(string text) => Text.StringHelper.EncryptString(text);

        public static string DecryptString(string text) => Text.StringHelper.DecryptString(text);

        public static string DecryptString(string text, bool throwOnError) => Text.StringHelper.DecryptString(text, throwOnError);
    }
}
