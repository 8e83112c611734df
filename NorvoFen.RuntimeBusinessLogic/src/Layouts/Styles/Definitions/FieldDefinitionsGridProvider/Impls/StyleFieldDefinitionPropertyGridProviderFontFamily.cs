/*
 * Puts a font-family style field definition into the property grid with one extra setting: whether
 * the editor has a text field. That setting is read from and written to the owner given to the
 * constructor.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    internal class StyleFieldDefinitionPropertyGridProviderFontFamily : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderFontFamily(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the font-family type so EditorHasTextField reaches its
        /// setting. A differently typed owner makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionFontFamily Owner
        {
            get
            {
                return (WebStyleFieldDefinitionFontFamily) base.Owner;
            }
        }

        /// <summary>
        /// The localized boolean converter formats the value for the grid. DefaultValue(true) marks
        /// true as the default for bold display and Reset but does not assign it.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_EditorHasTextField", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool EditorHasTextField
        {
            get { return Owner.EditorHasTextField; }
            set { Owner.EditorHasTextField = value; }
        }
    }
}
