/*
 * Exposes an extended image-select field definition to a property grid, showing its width and
 * height lookup IDs under the specific category. Both properties forward to the owner's fields,
 * whose defaults and XML persistence are handled by WebStyleFieldDefinitionImageSelectExtended.
 */
using System.ComponentModel;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionImageSelectExtendedPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ctor

		protected internal StyleFieldDefinitionImageSelectExtendedPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Typed view of the base owner; the cast throws InvalidCastException for any other
		/// definition type.
		/// </summary>
		[Browsable(false)]
		protected new WebStyleFieldDefinitionImageSelectExtended Owner
		{
			get { return (WebStyleFieldDefinitionImageSelectExtended)base.Owner; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_WidthLookupUniqueID", typeof(StyleFieldResources))]
		public string WidthLookupUniqueID
		{
			// No validation happens here: any string, including null, goes straight to the owner.
			get { return Owner.WidthLookupUniqueID; }
			set { Owner.WidthLookupUniqueID = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_HeightLookupUniqueID", typeof(StyleFieldResources))]
		public string HeightLookupUniqueID
		{
			get { return Owner.HeightLookupUniqueID; }
			set { Owner.HeightLookupUniqueID = value; }
		}
		#endregion
	}
}
