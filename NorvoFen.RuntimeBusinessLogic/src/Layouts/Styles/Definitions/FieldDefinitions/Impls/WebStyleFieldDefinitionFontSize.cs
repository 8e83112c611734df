/*
 * Defines a single-line font-size field that cannot grow in height and is not HTML; its property
 * grid comes from StyleFieldDefinitionPropertyGridProviderFontStyle. Formatting prints the stored
 * value through ToString, or an empty string for null.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionFontSize : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionFontSize(IArticleStyleLike style)
            : base(StyleFieldType.FontSize, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType => false;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderFontStyle(this);

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            // No unit or number parsing is applied, so a stored "12px" and a stored 12 both print
            // exactly as their ToString gives.
            return fieldValue?.ToString() ?? string.Empty;
        }
    }
}
