/*
 * Pairs a font file type with a user agent string.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core
{
    internal sealed class FontTypeUserAgentInfo
    {
        #region properties

        public FontFileType FileType { get; set; }

        public string UserAgent { get; set; }

        #endregion
    }
}
