/*
 * Builds stylesheet request addresses for hosted web fonts. A caller first turns each family into
 * a URL part, which encodes the family name, appends a checked variant list after ':' and an
 * optional '&subset='. It then joins all parts with '|' behind a base address read from persisted
 * settings. Variant checking compares the request against the variants listed on the font model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Sys;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;

public static class GoogleFontHelper
{
    /// <summary>
    /// The built-in default applies both when nothing is stored and when the stored value is empty.
    /// </summary>
    private static string Before
    {
        get
        {
            var value = ConvertHelper.ToString(PersistanceHelper
                .RestoreValue("GoogleFonts.BaseUrl", "//fonts.googleapis.com/css?family="),
                "//fonts.googleapis.com/css?family=");
            return string.IsNullOrEmpty(value) ? "//fonts.googleapis.com/css?family=" : value;
        }
    }

    public static string MakeUrlPart(GoogleFontModel gf, string family, string? variant = null, string? subset = null)
    {
        // Any %20 in the encoded name becomes '+', so an encoded "Open%20Sans" yields "Open+Sans".
        var middle = PathHelper.UrlEncode(family, PathHelper.UrlEncoding.Default)?.Replace("%20", "+");
        variant = checkGetAdjustVariants(variant, gf);
        if (!string.IsNullOrEmpty(variant))
        {
            middle += ":" + variant;
        }
        if (!string.IsNullOrEmpty(subset))
        {
            middle += "&subset=" + subset;
        }

        return middle ?? string.Empty;
    }

    /// <summary>
    /// Keeps requested variants the model lists, ignoring case, with "400" also accepted for
    /// "regular". Example: available ["regular","700"] and request "400,900" keep "400" and drop
    /// "900". Since "400" differs from the request, the first available "regular" is inserted in
    /// front, giving "regular,400". An empty request yields just the first available variant, or ""
    /// when none are listed.
    /// </summary>
    private static string checkGetAdjustVariants(string? variant, GoogleFontModel gf)
    {
        variant ??= string.Empty;

        var goodVariants = new List<string>();
        var availableVariants = gf.Variants ?? [];
        var desiredVariants = variant.Split([','], StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < desiredVariants.Length; i++)
        {
            var desiredVariant = desiredVariants[i];
            if (availableVariants.Any(av =>
                    av.EqualsNoCase(desiredVariant) ||
                    desiredVariant == "400" && av.EqualsNoCase("regular")))
            {
                goodVariants.Add(desiredVariant);
            }
        }

        // The comparison is exact text, so a request such as "700," or "700, 900" also counts as
        // altered and gets the first available variant added.
        if (string.IsNullOrEmpty(variant) || string.Join(",", goodVariants) != variant)
        {
            if (availableVariants.Count > 0 && !goodVariants.Contains(availableVariants[0]))
            {
                goodVariants.Insert(0, availableVariants[0]);
            }
        }

        return string.Join(",", goodVariants);
    }

    /// <summary>
    /// Null or empty input gives null. Null entries join as empty text, so ["A","B:700"] gives base
    /// + "A|B:700".
    /// </summary>
    public static string? CombineFullUrl(IEnumerable<string?> fontParts)
    {
        var parts = fontParts?.ToList();
        if (parts == null || parts.None())
        {
            return null;
        }

        return Before + string.Join("|", parts);
    }
}
