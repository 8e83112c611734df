/*
 * Puts an HTML WYSIWYG editor style field definition into the multi-line property grid. It exposes
 * the minimal-editor flag stored on the owner and hides the inherited reset setting.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    internal class StyleFieldDefinitionPropertyGridProviderHtmlWysiwygEditor :
        StyleFieldDefinitionPropertyGridProviderBaseMultiLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderHtmlWysiwygEditor(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the WYSIWYG editor type so MinimalEditor reaches it. Another
        /// owner type makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionHtmlWysiwygEditor Owner
        {
            get
            {
                return (WebStyleFieldDefinitionHtmlWysiwygEditor) base.Owner;
            }
        }

        /// <summary>
        /// DefaultValue(false) marks false as the default for bold display and Reset. The localized
        /// converter formats the boolean, and neither assigns a value.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_MinimalEditor", typeof(StyleFieldResources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool MinimalEditor
        {
            get { return Owner.MinimalEditor; }
            set { Owner.MinimalEditor = value; }
        }

        /// <summary>
        /// Only calls the base; the override exists so Browsable(false) can hide AllowReset while
        /// what it stores stays the same.
        /// </summary>
        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }
    }
}
