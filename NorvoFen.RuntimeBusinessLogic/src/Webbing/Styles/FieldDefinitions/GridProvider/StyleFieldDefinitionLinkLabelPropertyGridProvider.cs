/*
 * Shows a link-label field definition in a property grid. Its URL and title appear under the
 * specific category and map to the owner's Url and Title.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionLinkLabelPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionLinkLabelPropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Typed view of the base Owner, hidden from the grid. The cast throws if the owner is not
        /// a link-label definition.
        /// </summary>
        [Browsable(false)]
        protected WebStyleFieldDefinitionLinkLabel Owner { get { return (WebStyleFieldDefinitionLinkLabel)base.Owner; } }

        /// <summary>
        /// The grid names differ from the owner's: LinkLabelUrl maps to Url, and LinkLabelTitle
        /// below maps to Title.
        /// </summary>
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_LinkLabelUrl", typeof(StyleFieldResources))]
        public string LinkLabelUrl { get { return Owner.Url; } set { Owner.Url = value; } }

        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_LinkLabelTitle", typeof(StyleFieldResources))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        public string LinkLabelTitle { get { return Owner.Title; } set { Owner.Title = value; } }
    }
}
