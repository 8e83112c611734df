/*
 * Picks a default text for a language from a ShopTextInfo, falling back to its first default.
 */
using System;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Texts;

public static class ShopTextInfoExtensions
{
    public static string GetDefaultValue(this ShopTextInfo info, string languageCode)
    {
        // Null info or no defaults gives null, which also keeps the First() call below from
        // throwing on an empty list.
        if (info == null || info.DefaultValues.Count <= 0)
        {
            return null;
        }
        // Case-insensitive match, else the first entry: defaults ["de","en"] asked for "fr" return
        // the "de" value.
        var match = info.DefaultValues.FirstOrDefault(d => d.LanguageCode.EqualsNoCase(languageCode)) ?? info.DefaultValues.First();
        return
            match == null
            ? null
            : match.Value;
    }
}
