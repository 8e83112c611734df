/*
 * Shows a line field definition in a property grid. It hides the inherited single-line switch and
 * adds a yes/no ShowLine setting, which the typed owner stores.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionLinePropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionLinePropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner) { }

        /// <summary>
        /// Typed shadow of the base Owner. The cast fails at runtime if the owner is not a line
        /// definition.
        /// </summary>
        [Browsable(false)] protected WebStyleFieldDefinitionLine Owner { get { return (WebStyleFieldDefinitionLine)base.Owner; } }

        /// <summary>
        /// Overridden only to add Browsable(false), so the grid hides this switch while the base
        /// behaviour stays as is.
        /// </summary>
        [Browsable(false)]
        public override bool TreatAsSingleLine
        {
            get { return base.TreatAsSingleLine; }
            set { base.TreatAsSingleLine = value; }
        }

        /// <summary> Hervorhebung anzeigen oder nicht.</summary>
        /// <value> true to show, false to hide the line. </value>
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ShowLine", typeof(StyleFieldResources))]
        public bool ShowLine
        {
            get { return Owner.ShowLine; }
            set { Owner.ShowLine = value; }
        }
    }
}
