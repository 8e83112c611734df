/*
 * Gives the property grid a font-style style field definition with only the single-line base
 * settings. It adds no properties, and the constructor just passes the owner to the base.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    internal class StyleFieldDefinitionPropertyGridProviderFontStyle : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderFontStyle(
            WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }
    }
}
