/*
 * Target format for imported images: best conversion, leave the format, or force GIF, JPEG or PNG.
 * Numbers run 0 to 4 and each member's display text comes from a localized resource key.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public enum ImageImportDestinationFormat
    {
        [LocalizableDescription("Str_Description_BestConversion", typeof(Properties.Resources))]
        BestConversion = 0,

        [LocalizableDescription("Str_Description_LeaveIt", typeof(Properties.Resources))]
        LeaveIt = 1,

        [LocalizableDescription("Str_Description_Gif", typeof(Properties.Resources))]
        Gif = 2,

        [LocalizableDescription("Str_Description_Jpeg", typeof(Properties.Resources))]
        Jpeg = 3,

        [LocalizableDescription("Str_Description_Png", typeof(Properties.Resources))]
        Png = 4,
    }
}
