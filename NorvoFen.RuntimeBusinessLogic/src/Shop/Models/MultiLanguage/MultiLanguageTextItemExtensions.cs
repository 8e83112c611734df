/*
 * Stores a decimal in an item's Text with invariant culture and reads it back the same way, so
 * 1234.5 is kept as "1234.5" under any current culture; SetDecimal returns the item for chaining.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.MultiLanguage;

public static class MultiLanguageTextItemExtensions
{
    public static MultiLanguageTextItem SetDecimal(this MultiLanguageTextItem item, decimal text)
    {
        item.Text = text.ToString(CultureInfo.InvariantCulture);
        return item;
    }

    public static decimal GetDecimal(this MultiLanguageTextItem item) => ConvertHelper.ToDecimal(item.Text, CultureInfo.InvariantCulture,
        NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign |
        NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent);
}
