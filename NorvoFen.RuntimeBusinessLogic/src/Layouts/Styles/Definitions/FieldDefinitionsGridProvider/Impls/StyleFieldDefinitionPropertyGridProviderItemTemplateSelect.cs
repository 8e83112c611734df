/*
 * Puts an item-template-select style field definition into the single-line property grid. It
 * exposes the text shown for an empty value, which is stored on the owner given to the
 * constructor.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderItemTemplateSelect :
        StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderItemTemplateSelect(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the item-template-select type so EmptyValueText reaches it.
        /// Another type makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionItemTemplateSelect Owner
        {
            get
            {
                return (WebStyleFieldDefinitionItemTemplateSelect) base.Owner;
            }
        }

        /// <summary>
        /// The multi-line editor lets the text span several lines. DefaultValue("") makes the empty
        /// string the default for display and Reset. A null value does not equal "" and so shows as
        /// changed.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_EmptyValueText", typeof(StyleFieldResources))]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [DefaultValue("")]
        public string EmptyValueText
        {
            get { return Owner.EmptyValueText; }
            set { Owner.EmptyValueText = value; }
        }
    }
}
