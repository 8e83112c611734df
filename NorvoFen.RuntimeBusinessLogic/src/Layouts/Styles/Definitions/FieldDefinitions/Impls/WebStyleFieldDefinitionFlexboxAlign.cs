/*
 * Defines a single-line flexbox-alignment style field that cannot be resized in height and is not
 * HTML, with its own property grid provider. Formatting prints the stored value through ToString
 * and turns null into an empty string.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionFlexboxAlign : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionFlexboxAlign(IArticleStyleLike style)
            : base(StyleFieldType.FlexboxAlign, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType => false;

        /// <summary>
        /// A new provider object, bound to this definition, is created on every read of this
        /// property.
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderFlexboxAlign(this);

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            // No conversion or validation happens here; whatever object was stored is printed as
            // its ToString gives.
            return fieldValue?.ToString() ?? string.Empty;
        }
    }
}
