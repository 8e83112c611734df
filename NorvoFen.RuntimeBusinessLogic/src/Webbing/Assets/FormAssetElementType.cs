using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    /// <summary>
    /// Describes a FormElementType.
    /// </summary>
    public enum FormAssetElementType
    {
        /// <summary>
        /// TextField
        /// </summary>
        [LocalizableDescription("Str_Description_TextField",
            typeof(Properties.Resources))]
        TextField,
        /// <summary>
        /// ComboField
        /// </summary>
        [LocalizableDescription("Str_Description_ComboField",
            typeof(Properties.Resources))]
        ComboField,
        /// <summary>
        /// RadioField
        /// </summary>
        [LocalizableDescription("Str_Description_RadioField",
            typeof(Properties.Resources))]
        RadioField,
        /// <summary>
        /// CheckField
        /// </summary>
        [LocalizableDescription("Str_Description_CheckField",
            typeof(Properties.Resources))]
        CheckField,
        /// <summary>
        /// HiddenField
        /// </summary>
        [LocalizableDescription("Str_Description_HiddenField",
            typeof(Properties.Resources))]
        HiddenField,
        /// <summary>
        /// DescriptionField
        /// </summary>
        [LocalizableDescription("Str_Description_DescriptionField",
            typeof(Properties.Resources))]
        DescriptionField,
        /// <summary>
        /// SeparatorField
        /// </summary>
        [LocalizableDescription("Str_Description_SeparatorField",
            typeof(Properties.Resources))]
        SeparatorField,
        /// <summary>
        /// FileUpload
        /// </summary>
        [LocalizableDescription("Str_Description_FileUploadField",
            typeof(Properties.Resources))]
        FileUploadField
    }
}
