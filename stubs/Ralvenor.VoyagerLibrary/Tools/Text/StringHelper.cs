// Stand-in for the maker's Ralvenor.VoyagerLibrary: string helpers (regular expressions, encryption of stored passwords, formatting).
namespace Ralvenor.VoyagerLibrary.Tools.Text
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class StringHelper
    {
        // Key material of the stored-password cipher; a value encrypted here decrypts on any machine.
        private static readonly byte[] CipherSalt = Encoding.ASCII.GetBytes("Ralvenor.VoyagerLibrary.StringHelper");
        private const string CipherPassphrase = "VoyagerLibrary stored value";

        /// <summary>Escapes the characters that have a meaning in a regular expression pattern.</summary>
        public static string EscapeRXPattern(this string text) => text == null ? null : Regex.Escape(text);

        /// <summary>Like EscapeRXPattern, but leaves the given characters as they are.</summary>
        public static string EscapeRXPattern(this string text, char[] charactersToKeep)
        {
            if (text == null) return null;
            var result = new StringBuilder();
            foreach (var c in text)
            {
                result.Append(charactersToKeep != null && charactersToKeep.Contains(c) ? c.ToString() : Regex.Escape(c.ToString()));
            }
            return result.ToString();
        }

        public static string EscapeRXCharacters(string text) => EscapeRXPattern(text);

        /// <summary>Cuts the text to at most maxLength characters, ending it with the given marker where it was cut.</summary>
        public static string SubstringIntelligent(this string text, int maxLength, string cutMarker = "...")
        {
            if (text == null || text.Length <= maxLength) return text;
            var keep = Math.Max(0, maxLength - (cutMarker ?? string.Empty).Length);
            return text.Substring(0, keep) + cutMarker;
        }

        /// <summary>The part of the text from startIndex, cut to at most length characters ending with the marker where it was cut.</summary>
        public static string SubstringIntelligent(this string text, int startIndex, int length, string cutMarker)
        {
            if (text == null || startIndex >= text.Length) return text == null ? null : string.Empty;
            return text.Substring(startIndex).SubstringIntelligent(length, cutMarker);
        }

        /// <summary>Escapes "$" so that the text is taken literally as a Regex replacement.</summary>
        public static string EscapeRXReplacement(this string text) => text?.Replace("$", "$$");

        public static string EscapeRXReplacement(this string text, char[] charactersToKeep) =>
            charactersToKeep != null && charactersToKeep.Contains('$') ? text : EscapeRXReplacement(text);

        /// <summary>Reads RegexOptions from their names, separated by ",", "|", ";" or blanks (e.g. "IgnoreCase, Multiline").</summary>
        public static RegexOptions ConvertRXOptionsFromString(this string options)
        {
            var result = RegexOptions.None;
            if (string.IsNullOrEmpty(options)) return result;
            foreach (var name in options.Split(new[] { ',', '|', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(name.Trim(), true, out RegexOptions option)) result |= option;
            }
            return result;
        }

        /// <summary>The [Description] of an enum value; its name when it has none.</summary>
        public static string GetEnumDescription(this Enum value) => GetEnumDescription(value, true);

        public static string GetEnumDescription(this Enum value, bool nameIfNoDescription)
        {
            if (value == null) return null;
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? (nameIfNoDescription ? value.ToString() : string.Empty);
        }

        /// <summary>"512 Bytes", "1.5 KB", "3.2 MB", "1.1 GB" in the current culture.</summary>
        public static string FormatFileSize(this long size) => FormatFileSize(size, null);

        public static string FormatFileSize(this int size) => FormatFileSize(size, null);

        public static string FormatFileSize(ulong size) => FormatFileSize((long)Math.Min(size, long.MaxValue), null);

        public static string FormatFileSize(long size, IFormatProvider provider)
        {
            provider = provider ?? CultureInfo.CurrentCulture;
            string[] units = { "KB", "MB", "GB", "TB" };
            if (Math.Abs(size) < 1024) return string.Format(provider, "{0} Bytes", size);
            double value = size;
            var unit = -1;
            while (Math.Abs(value) >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                ++unit;
            }
            return string.Format(provider, "{0:0.#} {1}", value, units[unit]);
        }

        public static string Left(string text, int length) => text == null || text.Length <= length ? text : text.Substring(0, length);

        /// <summary>A stable hash of the text (hex of its MD5), usable in cache keys and file names.</summary>
        public static string GenerateHash(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }

        public static bool IsValidEMailAddress(this string text) =>
            !string.IsNullOrWhiteSpace(text) && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>Encrypts a value to be stored (a password); DecryptString gives it back.</summary>
        public static string EncryptString(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            using (var aes = createCipher())
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(text);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
                }
            }
        }

        public static string DecryptString(this string text) => DecryptString(text, true);

        /// <summary>Gives back what EncryptString encrypted; text that isn't such a value is an error, or given back as it is.</summary>
        public static string DecryptString(this string text, bool throwOnError)
        {
            if (string.IsNullOrEmpty(text)) return text;
            try
            {
                var data = Convert.FromBase64String(text);
                using (var aes = createCipher())
                {
                    aes.IV = data.Take(16).ToArray();
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                    }
                }
            }
            catch (Exception x) when (!throwOnError && (x is FormatException || x is CryptographicException || x is ArgumentException))
            {
                return text;
            }
        }

        private static Aes createCipher()
        {
            var aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(CipherPassphrase, CipherSalt, 1000))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }

        /// <summary>Serializes a [Serializable] object to a Base64 string.</summary>
        public static string SerializeToString(object value)
        {
            if (value == null) return null;
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static object DeserializeFromString(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            using (var stream = new MemoryStream(Convert.FromBase64String(text)))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
