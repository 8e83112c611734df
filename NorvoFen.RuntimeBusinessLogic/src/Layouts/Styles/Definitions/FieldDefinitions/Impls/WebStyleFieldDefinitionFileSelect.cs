/*
 * Defines a single-line file-picker field with two settings kept in DynamicSettings: a list of
 * allowed file types and a flag for a none button. Its formatted value is the project's
 * user-readable name for the stored reference, not the raw string.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionFileSelect : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionFileSelect(IArticleStyleLike style)
            : base(StyleFieldType.FileSelect, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public string AllowedFileTypes
        {
            // Normalization runs on both write and read, so text placed under this key by any
            // other path is still returned in normalized form.
            get => FileTypesNormalizationHelper.Normalize(DynamicSettings["AllowedFileTypes"]);
            set => DynamicSettings["AllowedFileTypes"] = FileTypesNormalizationHelper.Normalize(value);
        }

        public bool EnableNoneButton
        {
            // Passes true as the fallback to ConvertHelper.ToBoolean, and the setter stores the
            // flag as bool.ToString() text.
            get => ConvertHelper.ToBoolean(DynamicSettings["EnableNoneButton"], true);
            set => DynamicSettings["EnableNoneButton"] = value.ToString();
        }

        public override bool IsHtmlFieldType => false;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderFileSelect(this);

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            // A null result from the name lookup becomes an empty string, so this method never
            // returns null.
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
        }
    }
}
