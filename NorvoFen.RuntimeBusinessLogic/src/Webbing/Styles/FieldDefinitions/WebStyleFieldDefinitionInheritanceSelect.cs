/*
 * Field definition for the inheritance-select field type: it cannot be resized vertically, is not
 * HTML, and is edited through the general-purpose property grid provider with no type-specific
 * properties. The constructor sets Name from a localized resource, so a new instance already has
 * the name Validate requires.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    public class WebStyleFieldDefinitionInheritanceSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionInheritanceSelect(WebStyleBase style)
            : base(StyleFieldType.InheritanceSelect, style)
        {
            Name = Resources.SR_WebStyleFieldDefinitionItemTemplateSelect_WebStyleFieldDefinitionInheritanceSelect_View;
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this);
            }
        }
    }
}
