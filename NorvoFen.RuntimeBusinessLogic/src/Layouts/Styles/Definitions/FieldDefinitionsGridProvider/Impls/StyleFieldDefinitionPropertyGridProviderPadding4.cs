/*
 * Gives a four-sided padding field definition a property grid view purely through inheritance. The
 * owner goes to the base adapter, which supplies every property the grid shows.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    /// <summary>
    /// Adapter for four-sided padding fields. It exposes the base single-line settings unchanged
    /// and adds no overrides.
    /// </summary>
    internal class StyleFieldDefinitionPropertyGridProviderPadding4 : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        /// <summary>
        /// The owner reaches the base constructor as given. No typed cast is done here, so any
        /// WebStyleFieldDefinitionBase is accepted.
        /// </summary>
        protected internal StyleFieldDefinitionPropertyGridProviderPadding4(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }
    }
}
