/*
 * Exposes a list field definition to a property grid with one property, the list values. They are
 * edited as multiline text under the values category and stored in the owner's ListValues.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionListPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionListPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Values", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ListValues", typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public string ListValues
		{
			// Uses the base Owner without a cast, so ListValues must exist on the base definition
			// type.
			get { return Owner.ListValues; }
			set { Owner.ListValues = value; }
		}
	}
}
