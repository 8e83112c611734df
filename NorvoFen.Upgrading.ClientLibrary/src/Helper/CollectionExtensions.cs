/*
 * Gives a dictionary lookup that returns null both for a null dictionary and for a missing key,
 * instead of throwing.
 */
using System.Collections.Generic;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    internal static class CollectionExtensions
    {
        public static string GetValue(this Dictionary<string, string> dic, string key)
        {
            // A null key still throws ArgumentNullException from TryGetValue.
            if (dic == null || !dic.TryGetValue(key, out var value))
            {
                return null;
            }

            return value;
        }
    }
}
