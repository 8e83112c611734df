/*
 * Property grid provider for single-headline field definitions. On top of the general-purpose
 * provider it shows DefaultAlign and DefaultLevel in a type-specific category. Each getter and
 * setter passes straight through to the owning definition, so a grid edit changes the definition
 * at once.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionSingleHeadlinePropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionSingleHeadlinePropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        [Browsable(false)]
        protected new WebStyleFieldDefinitionSingleHeadline Owner
        {
            get
            {
                // The cast throws InvalidCastException if the provider was built for another
                // definition type; WebStyleFieldDefinitionSingleHeadline.PropertyGridProvider
                // builds it with itself.
                return (WebStyleFieldDefinitionSingleHeadline)base.Owner;
            }
        }

        /// <summary>
        /// The display name and category are looked up by resource key in StyleFieldResources, so
        /// the grid shows localized text.
        /// </summary>
        [RuntimeBase.Localization.LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_DefaultAlign", typeof(StyleFieldResources))]
        [RuntimeBase.Localization.LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        public string DefaultAlign
        {
            get
            {
                return Owner.DefaultAlign;
            }
            set
            {
                Owner.DefaultAlign = value;
            }
        }

        [RuntimeBase.Localization.LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_DefaultLevel", typeof(StyleFieldResources))]
        [RuntimeBase.Localization.LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        public int DefaultLevel
        {
            get
            {
                return Owner.DefaultLevel;
            }
            set
            {
                // No range check happens here; any number the grid enters, such as 0 or 7, reaches
                // the definition unchanged.
                Owner.DefaultLevel = value;
            }
        }
    }
}
