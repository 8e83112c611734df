/*
 * Shows a multiple page selection field definition in a property grid with the single-line base's
 * settings, hiding only AllowReset.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	internal class StyleFieldDefinitionPropertyGridProviderMultiplePageSelection : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		protected internal StyleFieldDefinitionPropertyGridProviderMultiplePageSelection(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#region unsupported

        /// <summary>
        /// Forwards get and set to the base, so the stored value is unchanged; Browsable(false) is
        /// the only difference and removes the entry from the grid.
        /// </summary>
        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }

		#endregion
	}
}
