/*
 * Decodes an optional Base64 string into bytes, passing null through as null and returning an
 * empty array for an empty string without calling the decoder.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Helper;

internal static class Base64NodeHelper
{
    public static byte[]? DecodeBase64Value(string? rawValue, string? contextDescription = null)
    {
        if (rawValue == null)
        {
            return null;
        }

        if (rawValue.Length == 0)
        {
            return [];
        }

        return Convert.FromBase64String(rawValue);
    }
}
