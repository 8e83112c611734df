/*
 * Field kinds a form asset element can have, each with a resource key for its localized
 * description. Unknown is -1, and the real kinds run from 0 to 8 with explicit values.
 */
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    public enum FormAssetElementType
    {
        /// <summary>
        /// default(FormAssetElementType) is 0, which is TextField, not Unknown, so an uninitialized
        /// field reads as TextField unless it is set to Unknown.
        /// </summary>
        [LocalizableDescription( "Str_Description_Unknown", typeof( Resources ) )]
        Unknown = -1,

        [LocalizableDescription( "Str_Description_TextField", typeof( Resources ) )]
        TextField = 0,

        [LocalizableDescription( "Str_Description_ComboField", typeof( Resources ) )]
        ComboField = 1,
 
        [LocalizableDescription( "Str_Description_RadioField", typeof( Resources ) )]
        RadioField = 2,
 
        [LocalizableDescription( "Str_Description_CheckField", typeof( Resources ) )]
        CheckField = 3,

        [LocalizableDescription( "Str_Description_HiddenField", typeof( Resources ) )]
        HiddenField = 4,

        [LocalizableDescription( "Str_Description_DescriptionField", typeof( Resources ) )]
        DescriptionField = 5,

        [LocalizableDescription( "Str_Description_SeparatorField", typeof( Resources ) )]
        SeparatorField = 6,

        [LocalizableDescription( "Str_Description_FileUploadField", typeof( Resources ) )]
        FileUploadField = 7,

        /// <summary>
        /// This is the highest value; a new kind given 9 would leave every existing number
        /// unchanged.
        /// </summary>
        [LocalizableDescription( "Str_Description_PasswordTextField", typeof( Resources ) )]
        PasswordTextField = 8
    }
}
