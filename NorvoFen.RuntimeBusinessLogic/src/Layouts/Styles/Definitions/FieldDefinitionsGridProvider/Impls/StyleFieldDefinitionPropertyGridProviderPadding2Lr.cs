/*
 * Adds no properties or overrides, so the grid shows exactly what the single-line base exposes;
 * the constructor only forwards the owner, and the class gives this field kind its own provider
 * type.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    internal class StyleFieldDefinitionPropertyGridProviderPadding2Lr : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderPadding2Lr(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }
    }
}
