/*
 * Shows an extended image-select field definition in a property grid. Its two lookup identifiers
 * appear in the specific category, and each read and write passes through to the typed owner.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionImageSelectExtendedPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        /// <summary>
        /// Hides the base Owner behind a typed one. The explicit cast throws InvalidCastException
        /// if the provider was built for another definition type. Browsable(false) keeps it out of
        /// the grid.
        /// </summary>
        [Browsable(false)] protected WebStyleFieldDefinitionImageSelectExtended Owner { get { return (WebStyleFieldDefinitionImageSelectExtended)base.Owner; } }


        protected internal StyleFieldDefinitionImageSelectExtendedPropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner) { }

        /// <summary>
        /// The display name and category come from localized resource keys, so the grid labels
        /// follow the UI culture of the resources.
        /// </summary>
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_WidthLookupUniqueID", typeof(StyleFieldResources))]
        public string WidthLookupUniqueID { get { return Owner.WidthLookupUniqueID; } set { Owner.WidthLookupUniqueID = value; } }

        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_HeightLookupUniqueID", typeof(StyleFieldResources))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        public string HeightLookupUniqueID { get { return Owner.HeightLookupUniqueID; } set { Owner.HeightLookupUniqueID = value; } }
    }
}
