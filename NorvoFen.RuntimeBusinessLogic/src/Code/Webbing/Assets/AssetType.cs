/*
 * Asset kinds, each with a localized description looked up by resource key. Unknown is -1, which
 * keeps it apart from the real kinds numbered 0 to 4.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    public enum AssetType
    {
        [LocalizableDescription( "Str_Description_Unknown", typeof( Resources ) )]
        Unknown = -1,

        [LocalizableDescription( "Str_Description_File", typeof( Resources ) )]
        File = 0, //NOT SERIALIZED

        [LocalizableDescription( "Str_Description_Text", typeof( Resources ) )]
        Text = 1, // !!! deprecated

        [LocalizableDescription( "Str_Description_Form", typeof( Resources ) )]
        Form = 2, // !!! deprecated

        /// <summary>
        /// The values are explicit, so dropping the deprecated Text or Form members would still
        /// leave Image at 3 and Folder at 4.
        /// </summary>
        [LocalizableDescription( "Str_Description_Image", typeof( Resources ) )]
        Image = 3,

        [LocalizableDescription( "Str_Description_Folder", typeof( Resources ) )]
        Folder = 4, //NOT SERIALIZED
    }
}
