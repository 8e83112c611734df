/*
 * Exposes an annotation field definition in a property grid. The inherited single-line switch is
 * hidden there. The annotation text is edited in a multiline editor and is read from and written
 * to the owner's ListValues.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    /// <summary>
    /// Default PropertyGridProvider für das Eingabefeld
    /// </summary>
    public class StyleFieldDefinitionAnnotationPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        protected internal StyleFieldDefinitionAnnotationPropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Overridden only to attach Browsable(false), so the grid hides the inherited single-line
        /// switch. The getter and setter pass straight to the base, so behaviour is unchanged.
        /// </summary>
        [Browsable(false)]
        public override bool TreatAsSingleLine
        {
            get { return base.TreatAsSingleLine; }
            set { base.TreatAsSingleLine = value; }
        }

        /// <summary>
        /// The grid shows this as Annotations, but it is backed by the owner's ListValues property.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_Annotations", typeof(StyleFieldResources))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Values", typeof(StyleFieldResources))]
        public string Annotations { get { return Owner.ListValues; } set { Owner.ListValues = value; } }
    }
}
