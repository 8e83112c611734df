/*
 * Adds no properties or overrides, so the grid shows exactly what the single-line base exposes;
 * the constructor only forwards the owner, giving this field kind a provider type of its own.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	internal class StyleFieldDefinitionPropertyGridProviderPadding2Tb : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		protected internal StyleFieldDefinitionPropertyGridProviderPadding2Tb(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
