/*
 * Pairs a Unicode range category with its range text for WebFontsUnicodeRangeController's lookup
 * table.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
    internal sealed class FontUnicodeRangeInfo
    {
        #region properties

        public FontUnicodeRangeType UnicodeRangeType { get; set; }

        public string Range { get; set; }

        #endregion
    }
}
