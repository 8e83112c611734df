/*
 * Parses and normalizes CSS-like padding text. Split separates a trimmed, lower-cased value into a
 * decimal and a unit from CssUnitHelper.AllowedCssUnits; Normalize rebuilds it as number then
 * unit, adding CssUnitHelper.DefaultUnit when none was given, or returns an empty string when no
 * number results. ParseSingle, IsValid and the model extensions all rely on Normalize to decide
 * which strings count as a side.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

public static class Padding4SelectHelper
{
    public static Padding4SelectModel ParseSingle(string raw)
    {
        var result = new Padding4SelectModel();

        if (!string.IsNullOrWhiteSpace(raw))
        {
            raw = raw.Trim().ToLowerInvariant().Trim(';');

            // Tokens are normalized and empty ones dropped before Take(4), so an unreadable token
            // is skipped instead of shifting later sides. Blank input, or input with no valid
            // token, leaves all four sides null.
            var splut = raw.Split(new[]
                                  {
                                      ';',
                                      '\r',
                                      '\n',
                                      '\t',
                                      ' '
                                  }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Select(Normalize)
                                  .Where(x => !string.IsNullOrEmpty(x)).Take(4).ToList();
            if (splut.Any())
            {
                // Follows CSS shorthand order: '5px 10px' sets top and bottom to 5px and right and
                // left to 10px; '5px 10px 8px' gives top 5px, right and left 10px, bottom 8px.
                switch (splut.Count)
                {
                    case 1:
                        result.PaddingTop = splut[0];
                        result.PaddingRight = splut[0];
                        result.PaddingBottom = splut[0];
                        result.PaddingLeft = splut[0];

                        break;

                    case 2:
                        result.PaddingTop = splut[0];
                        result.PaddingRight = splut[1];
                        result.PaddingBottom = splut[0];
                        result.PaddingLeft = splut[1];

                        break;

                    case 3:
                        result.PaddingTop = splut[0];
                        result.PaddingRight = splut[1];
                        result.PaddingBottom = splut[2];
                        result.PaddingLeft = splut[1];

                        break;

                    default:
                        result.PaddingTop = splut[0];
                        result.PaddingRight = splut[1];
                        result.PaddingBottom = splut[2];
                        result.PaddingLeft = splut[3];

                        break;
                }
            }
        }

        return result;
    }

    public static Tuple<decimal?, string> Split(string valueAndPossiblyUnit)
    {
        if (string.IsNullOrWhiteSpace(valueAndPossiblyUnit))
        {
            return null;
        }

        valueAndPossiblyUnit = valueAndPossiblyUnit.Trim().ToLowerInvariant();
        // The last entry of AllowedCssUnits that the text ends with wins, so if one listed unit is
        // a suffix of another, such as em and rem, their order in that list decides which is
        // found.
        var unit = CssUnitHelper.AllowedCssUnits.LastOrDefault(a => valueAndPossiblyUnit.EndsWith(a));

        decimal? number;

        if (string.IsNullOrEmpty(unit))
        {
            number = !String.IsNullOrEmpty(valueAndPossiblyUnit)
                         ? ConvertHelper.ToDecimal(valueAndPossiblyUnit, CultureInfo.InvariantCulture,
                                                   NumberStyles.Number | NumberStyles.AllowExponent)
                         : null;
        }
        else
        {
            // The unit is cut off the end and the rest parsed with the invariant culture; text
            // that is only a unit leaves s empty, so the number is null and Normalize returns an
            // empty string.
            var s = valueAndPossiblyUnit.Substring(0, valueAndPossiblyUnit.Length - unit.Length).Trim();
            number = !String.IsNullOrEmpty(s)
                         ? ConvertHelper.ToDecimal(s, CultureInfo.InvariantCulture,
                                                   NumberStyles.Number | NumberStyles.AllowExponent)
                         : null;
        }

        // A missing unit is returned as an empty string, never null.
        return new Tuple<decimal?, string>(number, unit ?? string.Empty);
    }

    public static string Normalize(string valueAndPossiblyUnit)
    {
        var bula = Split(valueAndPossiblyUnit);
        if (bula?.Item1 != null)
        {
            // Invariant formatting keeps a dot as the decimal separator whatever the current
            // culture.
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", bula.Item1.Value, ensureUnit(bula.Item2));
        }

        return string.Empty;
    }

    private static string ensureUnit(string possibleUnit)
    {
        return !String.IsNullOrWhiteSpace(possibleUnit) ? possibleUnit.Trim() : CssUnitHelper.DefaultUnit;
    }

    public static string BuildOne(string rawValue, decimal value, string unit)
    {
        // rawValue only chooses between the formatted value and an empty string; the number comes
        // from value, so BuildOne with rawValue x, 12 and an empty unit gives 12 followed by
        // DefaultUnit.
        return !String.IsNullOrWhiteSpace(rawValue)
                   ? string.Format(CultureInfo.InvariantCulture, "{0}{1}", value, ensureUnit(unit).Trim())
                   : string.Empty;
    }

    public static bool IsValid(string raw, int take)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return true;
        }

        raw = raw.Trim().ToLowerInvariant().Trim(';');

        // Only the first take tokens are checked, so anything after them does not affect the
        // result; each checked token must normalize to a non-empty string.
        var splut = raw.Split(new[]
                              {
                                  ';',
                                  '\r',
                                  '\n',
                                  '\t',
                                  ' '
                              }, StringSplitOptions.RemoveEmptyEntries).Take(take).ToList();

        return splut.All(part => !string.IsNullOrEmpty(Normalize(part)));
    }
}
