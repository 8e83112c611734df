/*
 * Enumerates the field kinds a legacy form asset element can have.
 */
namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.FormAssetsConversion
{
    public enum LegacyFormAssetElementType
    {
        TextField,
        ComboField,
        RadioField,
        CheckField,
        HiddenField,
        DescriptionField,
        SeparatorField,
        FileUploadField
    }
}
