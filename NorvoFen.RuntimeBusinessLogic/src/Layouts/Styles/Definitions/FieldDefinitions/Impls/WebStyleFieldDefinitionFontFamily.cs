/*
 * Defines a single-line font-family field that is not HTML and has a fixed height. Its one extra
 * setting tells the editor whether to offer a free text field. That setting is stored as text in
 * DynamicSettings, and formatting prints the raw value.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionFontFamily : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionFontFamily(IArticleStyleLike style)
            : base(StyleFieldType.FontFamily, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType => false;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderFontFamily(this);

        public bool EditorHasTextField
        {
            // Both directions use the invariant culture, so the stored "True"/"False" text does
            // not depend on locale. True is passed as the fallback, so the text field is on unless
            // "False" is stored.
            get => ConvertHelper.ToBoolean(DynamicSettings["editorHasTextField"], true, CultureInfo.InvariantCulture);
            set => DynamicSettings["editorHasTextField"] = value.ToString(CultureInfo.InvariantCulture);
        }

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return fieldValue?.ToString() ?? string.Empty;
        }
    }
}
