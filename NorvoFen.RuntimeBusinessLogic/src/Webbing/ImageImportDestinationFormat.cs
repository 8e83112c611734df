using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;


namespace NorvoFen.RuntimeBusinessLogic.Webbing
{
    /// <summary>
    /// Defines how images shall be adjusted when being imported.
    /// </summary>
    public enum ImageImportDestinationFormat
    {
        /// <summary>
        /// Unknown (do not change)
        /// </summary>
        [LocalizableDescription("Str_Description_ImageImportDestinationFormat_Unknown", typeof(Resources))]
        Unknown,

        /// <summary>
        /// Best conversion (Gif -> Png; other formats are left untouched)
        /// </summary>
        [LocalizableDescription("Str_Description_BestConversion", typeof(Resources))]
        BestConversion,

        /// <summary>
        /// Leave it.
        /// </summary>
        [LocalizableDescription("Str_Description_LeaveIt", typeof(Resources))]
        LeaveIt,

        /// <summary>
        /// Gif:
        /// </summary>
        [LocalizableDescription("Str_Description_Gif", typeof(Resources))]
        Gif,

        /// <summary>
        /// Jpeg:
        /// </summary>
        [LocalizableDescription("Str_Description_Jpeg", typeof(Resources))]
        Jpeg,

        /// <summary>
        /// Png:
        /// </summary>
        [LocalizableDescription("Str_Description_Png", typeof(Resources))]
        Png
    }
}
