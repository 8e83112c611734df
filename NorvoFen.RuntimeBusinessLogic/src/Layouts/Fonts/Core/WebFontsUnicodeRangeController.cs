/*
 * Holds a table that maps known Unicode range strings to FontUnicodeRangeType values. Each entry's
 * range comes from a persisted value named after its type and falls back to the built-in string.
 * MapRangeToType then finds the type whose range text matches a given string.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using System;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
    public static class WebFontsUnicodeRangeController
    {
        #region consts

        /// <summary>
        /// Built once when the class is first used, so persisted overrides are read only at that
        /// point; later changes are not picked up in this process.
        /// </summary>
        private static readonly FontUnicodeRangeInfo[] _infos = [
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.CyrillicExt,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.CyrillicExt, "U+0460-052F, U+1C80-1C88, U+20B4, U+2DE0-2DFF, U+A640-A69F, U+FE2E-FE2F")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.Cyrillic,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.Cyrillic, "U+0301, U+0400-045F, U+0490-0491, U+04B0-04B1, U+2116")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.GreekExt,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.GreekExt, "U+1F00-1FFF")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.Greek,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.Greek, "U+0370-03FF")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.Hebrew,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.Hebrew, "U+0590-05FF, U+200C-2010, U+20AA, U+25CC, U+FB1D-FB4F")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.Vietnamese,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.Vietnamese, "U+0102-0103, U+0110-0111, U+0128-0129, U+0168-0169, U+01A0-01A1, U+01AF-01B0, U+1EA0-1EF9, U+20AB")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.LatinExt,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.LatinExt, "U+0100-024F, U+0259, U+1E00-1EFF, U+2020, U+20A0-20AB, U+20AD-20CF, U+2113, U+2C60-2C7F, U+A720-A7FF")
            },
            new FontUnicodeRangeInfo
            {
                UnicodeRangeType = FontUnicodeRangeType.Latin,
                Range = getDefaultUnicodeRangeForType(FontUnicodeRangeType.Latin, "U+0000-00FF, U+0131, U+0152-0153, U+02BB-02BC, U+02C6, U+02DA, U+02DC, U+2000-206F, U+2074, U+20AC, U+2122, U+2191, U+2193, U+2212, U+2215, U+FEFF, U+FFFD")
            },
        ];

        #endregion

        #region methods

        /// <summary>
        /// Compares whole strings case-insensitively without parsing the ranges, so differently
        /// ordered or spaced ranges do not match. The first matching entry wins, and null is
        /// returned when none matches.
        /// </summary>
        public static FontUnicodeRangeType? MapRangeToType(string range)
        {
            return _infos.FirstOrDefault(i => i.Range.EqualsNoCase(range))?.UnicodeRangeType;
        }

        #endregion

        #region other methods

        /// <summary>
        /// Looks up "googleFonts.unicodeRangeFor." followed by the enum name, such as
        /// "googleFonts.unicodeRangeFor.Greek", or the ".default" key for a null type. A null or
        /// empty persisted value falls back to the given string.
        /// </summary>
        private static string getDefaultUnicodeRangeForType(FontUnicodeRangeType? rangeType, string fallback)
        {
            var persisted = ConvertHelper.ToString(PersistanceHelper.RestoreValue(
                    rangeType is null
                        ? "googleFonts.unicodeRangeFor.default"
                        : $"googleFonts.unicodeRangeFor.{rangeType}"));
            if (string.IsNullOrEmpty(persisted) == false)
            {
                return persisted;
            }

            return fallback;
        }

        #endregion
    }
}
