/*
 * Property-grid provider for column-width field definitions: it keeps the single-line base
 * behaviour and only hides the reset option from the grid.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderColumnWidths : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderColumnWidths(
            WebStyleFieldDefinitionBase owner) : base(owner)
        {
        }

        #region data

        /// <summary>
        /// Browsable(false) removes AllowReset from the property grid, while reads and writes still
        /// go to the base implementation.
        /// </summary>
        [Browsable(false)]
        public override bool AllowReset
        {
            get => base.AllowReset;
            set => base.AllowReset = value;
        }

        #endregion
    }
}
