/*
 * Shows an image-select field definition in a property grid through the general-purpose provider
 * and adds no properties of its own; Owner is hidden from the grid.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionImageSelectPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionImageSelectPropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        [Browsable(false)]
        protected new WebStyleFieldDefinitionImageSelect Owner
        {
            get
            {
                // The cast throws InvalidCastException if the provider was built for a different
                // definition type.
                return (WebStyleFieldDefinitionImageSelect)base.Owner;
            }
        }
    }
}
