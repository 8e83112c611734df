/*
 * Puts an HTML source code editor style field definition into the multi-line property grid. It
 * exposes the editor language stored on the owner and hides the inherited reset setting.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderHtmlSourceCodeEditor :
        StyleFieldDefinitionPropertyGridProviderBaseMultiLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderHtmlSourceCodeEditor(
            WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the source code editor type. Any other owner type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionHtmlSourceCodeEditor Owner
        {
            get
            {
                return (WebStyleFieldDefinitionHtmlSourceCodeEditor) base.Owner;
            }
        }

        /// <summary>
        /// The converter supplies the conversions the grid uses for Language. DefaultValue("html")
        /// marks html as the default for display and Reset but never assigns it, so the owner keeps
        /// whatever it holds.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_Language", typeof(StyleFieldResources))]
        [TypeConverter(typeof(HtmlSorceCodeLanguageConverter))]
        [DefaultValue("html")]
        public string Language
        {
            get { return Owner.Language; }
            set { Owner.Language = value; }
        }

        /// <summary>
        /// Only calls the base, so hiding AllowReset from the grid leaves its stored value and
        /// behaviour unchanged.
        /// </summary>
        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }
    }
}
