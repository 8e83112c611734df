using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    public enum AssetType
    {
        /// <summary>
        /// Values are explicit and not contiguous, so stored numbers must stay as they are.
        /// </summary>
        [LocalizableDescription("Str_Description_File", typeof(Properties.Resources))]
        File = 0,

        /// <summary>
        /// The form and folder assets (Assets/Forms, Assets/Folders) are stored with these numbers.
        /// </summary>
        [LocalizableDescription("Str_Description_Form", typeof(Properties.Resources))]
        Form = 2,

        [LocalizableDescription("Str_Description_Image", typeof(Properties.Resources))]
        Image = 3,

        [LocalizableDescription("Str_Description_Folder", typeof(Properties.Resources))]
        Folder = 4
    }
}
