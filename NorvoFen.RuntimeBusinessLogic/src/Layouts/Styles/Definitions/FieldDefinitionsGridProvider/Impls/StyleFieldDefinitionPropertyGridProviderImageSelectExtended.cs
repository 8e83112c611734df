/*
 * Puts an extended image-select style field definition into the multi-line property grid. It
 * exposes two string settings, the width and height lookup unique IDs, which are read and written
 * directly on the owner given to the constructor.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderImageSelectExtended :
        StyleFieldDefinitionPropertyGridProviderBaseMultiLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderImageSelectExtended(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the extended image-select type so both lookup settings reach
        /// it. A differently typed owner makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionImageSelectExtended Owner
        {
            get
            {
                return (WebStyleFieldDefinitionImageSelectExtended) base.Owner;
            }
        }

        /// <summary>
        /// Passes the string through unchanged, including null or empty, and checks nothing here
        /// about what it refers to.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_WidthLookupUniqueID", typeof(StyleFieldResources))]
        public string WidthLookupUniqueID
        {
            get { return Owner.WidthLookupUniqueID; }
            set { Owner.WidthLookupUniqueID = value; }
        }

        /// <summary>
        /// Same pass-through as WidthLookupUniqueID, stored in the owner's HeightLookupUniqueID.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_HeightLookupUniqueID", typeof(StyleFieldResources))]
        public string HeightLookupUniqueID
        {
            get { return Owner.HeightLookupUniqueID; }
            set { Owner.HeightLookupUniqueID = value; }
        }
    }
}
