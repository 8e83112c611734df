/*
 * Turns a hex string into bytes, dropping every character that is not a hex digit and any trailing
 * odd digit. Example: "FF D8" gives 0xFF and 0xD8, and "ABC" gives only 0xAB. The count of dropped
 * characters is kept internally but not returned by the public overload.
 */
using System;
using System.Globalization;

namespace NorvoFen.RuntimeBase.Images.Compression.Implementations
{
    internal static class HexEncoding
    {
        public static byte[] GetBytes(string hexString)
        {
            return GetBytes(hexString, out var _);
        }

        static byte[] GetBytes(string hexString, out int discarded)
        {
            discarded = 0;
            var newString = string.Empty;

            // Letters of either case are kept, since isHexDigit upper-cases before comparing.
            foreach (var t in hexString)
            {
                if (isHexDigit(t))
                {
                    newString += t;
                }
                else
                {
                    discarded++;
                }
            }

            // With an odd number of digits the last one is dropped, because a byte needs two.
            if (newString.Length % 2 != 0)
            {
                discarded++;
                newString = newString[..^1];
            }

            var returnBytes = new byte[newString.Length / 2];

            var j = 0;
            // j walks the cleaned string two characters at a time while i fills one byte per pair.
            for (var i = 0; i < returnBytes.Length; i++)
            {
                var hexPart = newString[j].ToString() + newString[j + 1];
                returnBytes[i] = HexToByte(hexPart)[0];
                j += 2;
            }

            return returnBytes;
        }

        static bool isHexDigit(char c)
        {
            var numA = Convert.ToInt32('A');
            var num1 = Convert.ToInt32('0');

            c = char.ToUpper(c);

            var num2 = Convert.ToInt32(c);

            // True for 0 to 9 and for A to F after upper-casing, so lower-case a to f pass as
            // well.
            return (num2 >= numA && num2 < numA + 6) || (num2 >= num1 && num2 < num1 + 10);
        }

        static byte[] HexToByte(string hex)
        {
            if (hex == null || hex.Length > 2 || hex.Length <= 0)
            {
                throw new Exception("Hex must be 1 or 2 characters in length.");
            }

            var newByte = byte.Parse(hex, NumberStyles.HexNumber);
            return new[] { newByte };
        }
    }
}
