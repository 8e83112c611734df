/*
 * Lists the kinds of form field. Each kind carries a LocalizableDescription whose key is looked up
 * in Properties.Resources for its display text. TextField is pinned to 0 and the rest count up in
 * declaration order, so FileUploadField is 7. Inserting a member shifts the numbers of every
 * member after it.
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms
{
    public enum FormAssetElementType
    {
        [LocalizableDescription("Str_Description_TextField", typeof(Properties.Resources))]
        TextField = 0,
        [LocalizableDescription("Str_Description_ComboField", typeof(Properties.Resources))]
        ComboField,
        [LocalizableDescription("Str_Description_RadioField", typeof(Properties.Resources))]
        RadioField,
        [LocalizableDescription("Str_Description_CheckField", typeof(Properties.Resources))]
        CheckField,
        [LocalizableDescription("Str_Description_HiddenField", typeof(Properties.Resources))]
        HiddenField,
        [LocalizableDescription("Str_Description_DescriptionField", typeof(Properties.Resources))]
        DescriptionField,
        [LocalizableDescription("Str_Description_SeparatorField", typeof(Properties.Resources))]
        SeparatorField,
        [LocalizableDescription("Str_Description_FileUploadField", typeof(Properties.Resources))]
        FileUploadField,
    }
}
