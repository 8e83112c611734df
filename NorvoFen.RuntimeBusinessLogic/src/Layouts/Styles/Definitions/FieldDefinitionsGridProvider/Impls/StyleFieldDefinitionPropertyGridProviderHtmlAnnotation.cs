/*
 * Puts an HTML annotation style field definition into the multi-line property grid. It exposes the
 * annotation text and the alternative-renderer flag, and hides eight inherited settings. The
 * hiding overrides only call the base, so stored values and behaviour stay the same and only their
 * visibility in the grid changes. Every exposed setting reads and writes the owner passed to the
 * constructor.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderHtmlAnnotation :
        StyleFieldDefinitionPropertyGridProviderBaseMultiLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderHtmlAnnotation(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the annotation type so the two settings below reach it. The
        /// cast throws InvalidCastException if another definition type was passed in.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionHtmlAnnotation Owner
        {
            get
            {
                return (WebStyleFieldDefinitionHtmlAnnotation) base.Owner;
            }
        }

        /// <summary>
        /// Shown as HtmlAnnotations but stored in the owner's ListValues, so code that reads
        /// ListValues sees exactly what is typed here. The multi-line string editor lets the grid
        /// take text spanning several lines.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_HtmlAnnotations", typeof(StyleFieldResources))]
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        public string HtmlAnnotations
        {
            get { return Owner.ListValues; }
            set { Owner.ListValues = value; }
        }

        /// <summary>
        /// DefaultValue(false) marks false as the default for the grid's bold display and Reset. It
        /// does not set the owner's value.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_UseAlternativeRenderer", typeof(StyleFieldResources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool UseAlternativeRenderer
        {
            get { return Owner.UseAlternativeRenderer; }
            set { Owner.UseAlternativeRenderer = value; }
        }

        /// <summary>
        /// This override and the seven below only call the base. Browsable(false) hides each
        /// inherited setting from the grid without changing what it stores: search index, required
        /// flags, default value, validation expression, flags and help text, and reset.
        /// </summary>
        [Browsable(false)]
        public override bool IncludeInSearchIndex
        {
            get { return base.IncludeInSearchIndex; }
            set { base.IncludeInSearchIndex = value; }
        }

        [Browsable(false)]
        public override bool IsRequired
        {
            get { return base.IsRequired; }
            set { base.IsRequired = value; }
        }

        [Browsable(false)]
        public override bool IsRequiredOnlyWhenHeadlineIsEmpty
        {
            get { return base.IsRequiredOnlyWhenHeadlineIsEmpty; }
            set { base.IsRequiredOnlyWhenHeadlineIsEmpty = value; }
        }

        [Browsable(false)]
        public override string DefaultValue
        {
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        [Browsable(false)]
        public override string ValidationExpression
        {
            get { return base.ValidationExpression; }
            set { base.ValidationExpression = value; }
        }

        [Browsable(false)]
        public override string ValidationFlags
        {
            get { return base.ValidationFlags; }
            set { base.ValidationFlags = value; }
        }

        [Browsable(false)]
        public override string ValidationHelpText
        {
            get { return base.ValidationHelpText; }
            set { base.ValidationHelpText = value; }
        }

        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }
    }
}
