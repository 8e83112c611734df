// Stand-in for the maker's Ralvenor.EnterpriseLibrary (StringHelper): string formatting, hashing, encryption and serialisation helpers.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Ralvenor.EnterpriseLibrary.Tools
{
    public static class StringHelper
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Ralvenor.EnterpriseLibrary.StringHelper");

        /// <summary>
        /// Escapes the characters that a regular expression would read as operators.
        /// </summary>
        public static string EscapeRXCharacters(string text)
        {
            return text == null ? null : Regex.Escape(text);
        }

        /// <summary>
        /// A byte count for people to read, for example "512 Bytes", "1.5 KB" or "3.2 MB".
        /// </summary>
        public static string FormatFileSize(long fileSize)
        {
            string[] units = { "KB", "MB", "GB", "TB" };
            if (fileSize < 1024)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0} Bytes", fileSize);
            }
            double size = fileSize;
            var unit = -1;
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return string.Format(CultureInfo.CurrentCulture, "{0:0.#} {1}", size, units[unit]);
        }

        /// <summary>
        /// A hexadecimal MD5 hash of the UTF-8 text; equal texts give equal hashes.
        /// </summary>
        public static string GenerateHash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        /// <summary>
        /// The text of the enum value's [Description] attribute, else the value's name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                {
                    return attributes[0].Description;
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// AES-encrypts the UTF-8 text with the library's built-in key; the result is Base64.
        /// </summary>
        public static string EncryptString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (var key = new Rfc2898DeriveBytes(typeof(StringHelper).FullName, Salt, 1000))
            using (var aes = Aes.Create())
            {
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }

        /// <summary>
        /// Binary-serialises the object to Base64 text; null gives null.
        /// </summary>
        public static string SerializeToString(object o)
        {
            if (o == null)
            {
                return null;
            }
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, o);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static object DeserializeFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            using (var stream = new MemoryStream(Convert.FromBase64String(text)))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
