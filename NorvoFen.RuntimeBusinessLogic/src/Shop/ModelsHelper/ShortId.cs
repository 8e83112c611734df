/*
 * Turns an unsigned number into a short string over a 29-character alphabet, written least
 * significant digit first. A positive pad adds Alphabet.Length to the power pad, which forces at
 * least pad+1 characters.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    internal static class ShortId
    {
        const string Alphabet = "23456789BCDFGHJKLMNPQRSTVWXYZ";

        static decimal BcPow(double a, double b)
        {
            //a&b are your parameters
            return Math.Floor((decimal)Math.Pow(a, b));
        }

        public static string Encode(ulong value, int pad = 0)
        {
            var result = String.Empty;
            if (pad > 0)
            {
                value += (ulong)BcPow(Alphabet.Length, pad);
            }

            var targetBase = Alphabet.Length;
            var limit = value != 0 ? Math.Floor(Math.Log(value, targetBase)) : 0; //Only do this if value is not equal to 0, else set to 0
            // Digits are produced from the highest power down and then reversed. For example, 31
            // gives limit 1, then digit '3' for one 29 leaving 2, then '4', so "34" becomes "43".
            // Zero yields "2".
            for (double i = limit; i >= 0; i--)
            {
                var n = (ulong)BcPow(Alphabet.Length, i);
                var m = (ulong)Math.Floor((Decimal)value / n) % (ulong)Alphabet.Length;
                result = result + Alphabet[(int)m];
                value -= m * n;
            }
            return ReverseString(result);
        }

        private static string ReverseString(this string value)
        {
            var chars = value.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }
    }
}
