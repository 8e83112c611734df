/*
 * Gives the property grid a flexbox-align style field definition with only the single-line base
 * settings. It adds no properties, and the constructor just hands the owner to the base.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    internal class StyleFieldDefinitionPropertyGridProviderFlexboxAlign : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderFlexboxAlign(
            WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }
    }
}
