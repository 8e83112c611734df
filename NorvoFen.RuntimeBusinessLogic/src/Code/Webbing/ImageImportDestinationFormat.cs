using System.Drawing.Imaging;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using NorvoFen.RuntimeBase.Code.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing
{
    /// <summary>
    /// Numbers 1 to 5 are stored in saved data. Unknown (0) is never stored, so it can mark a value
    /// that has not been set.
    /// </summary>
    public enum ImageImportDestinationFormat
    {
        [LocalizableDescription( "Str_Description_ImageImportDestinationFormat_Unknown", typeof( Resources ) )]
        Unknown = 0, //NOT SERIALIZED

        /// <summary>
        /// BestConversion and LeaveIt choose a strategy, while the values after them name a fixed
        /// target format.
        /// </summary>
        [LocalizableDescription( "Str_Description_BestConversion", typeof( Resources ) )]
        BestConversion = 1, // SERIALIZED - NOT TO CHANGE !

        [LocalizableDescription( "Str_Description_LeaveIt", typeof( Resources ) )]
        LeaveIt = 2, // SERIALIZED - NOT TO CHANGE !

        [LocalizableDescription( "Str_Description_Gif", typeof( Resources ) )]
        Gif = 3, // SERIALIZED - NOT TO CHANGE !

        [LocalizableDescription( "Str_Description_Jpeg", typeof( Resources ) )]
        Jpeg = 4, // SERIALIZED - NOT TO CHANGE !

        [LocalizableDescription( "Str_Description_Png", typeof( Resources ) )]
        Png = 5, // SERIALIZED - NOT TO CHANGE !
    }
}
