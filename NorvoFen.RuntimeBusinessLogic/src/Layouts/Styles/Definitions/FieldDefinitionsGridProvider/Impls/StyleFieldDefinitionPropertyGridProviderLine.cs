/*
 * Lets a property grid edit a separator-line field while keeping all state in the owner
 * definition. It builds on the multi-line provider base. The overrides call straight back to the
 * base members, so stored values are unchanged and only the grid's list of rows gets shorter.
 * ShowLine is the one row added here; it reaches the owner through the typed Owner cast on every
 * read and write.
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
    /// <summary>
    /// Separator-line field: it has no value, so input, validation and reset rows are hidden and
    /// only the show-line switch stays editable.
    /// </summary>
    public class StyleFieldDefinitionPropertyGridProviderLine : StyleFieldDefinitionPropertyGridProviderBaseMultiLine
    {
        /// <summary>
        /// Accepts any field definition; a wrong kind is not caught here but only when ShowLine
        /// goes through the Owner cast.
        /// </summary>
        protected internal StyleFieldDefinitionPropertyGridProviderLine(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Each override below forwards unchanged; its only job is Browsable(false) for this field
        /// kind.
        /// </summary>
        [Browsable(false)]
        public override bool IncludeInSearchIndex
        {
            get
            {
                // Browsable(false) only removes the row from the grid, so code that reads this
                // property directly still gets the base value.
                return base.IncludeInSearchIndex;
            }
            set
            {
                base.IncludeInSearchIndex = value;
            }
        }

        [Browsable(false)]
        public override bool IsRequired
        {
            get
            {
                // The base's IsRequired value still applies even though the designer cannot see or
                // change it here.
                return base.IsRequired;
            }
            set
            {
                base.IsRequired = value;
            }
        }

        [Browsable(false)]
        public override bool IsRequiredOnlyWhenHeadlineIsEmpty
        {
            get
            {
                return base.IsRequiredOnlyWhenHeadlineIsEmpty;
            }
            set
            {
                base.IsRequiredOnlyWhenHeadlineIsEmpty = value;
            }
        }

        [Browsable(false)]
        public override string DefaultValue
        {
            get
            {
                // DefaultValue is the inherited property of that name, not the DefaultValue
                // attribute; hiding it removes the field's default-text row.
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }


        [Browsable(false)]
        public override string ValidationExpression
        {
            get
            {
                // Validation expression, flags and help text are all hidden together, so no
                // partial validation setup can be entered for a line.
                return base.ValidationExpression;
            }
            set
            {
                base.ValidationExpression = value;
            }
        }

        [Browsable(false)]
        public override string ValidationFlags
        {
            get
            {
                return base.ValidationFlags;
            }
            set
            {
                base.ValidationFlags = value;
            }
        }

        [Browsable(false)]
        public override string ValidationHelpText
        {
            get
            {
                return base.ValidationHelpText;
            }
            set
            {
                base.ValidationHelpText = value;
            }
        }

        [Browsable(false)]
        private WebStyleFieldDefinitionLine Owner
        {
            get
            {
                // Direct cast; another owner kind throws InvalidCastException.
                return (WebStyleFieldDefinitionLine) base.Owner;
            }
        }

        /// <summary>
        /// Hidden so the designer cannot switch the line's single-line handling from the grid; the
        /// inherited value still applies.
        /// </summary>
        [Browsable(false)]
        public override bool TreatAsSingleLine
        {
            get
            {
                // The line keeps whatever single-line setting the base holds.
                return base.TreatAsSingleLine;
            }
            set
            {
                base.TreatAsSingleLine = value;
            }
        }

        /// <summary>
        /// DefaultValue(true) must match the owner's default so an untouched line is not drawn as
        /// changed.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_ShowLine", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool ShowLine
        {
            // Reads the owner on each call with no caching, so a change made elsewhere on the
            // owner shows on the next grid refresh.
            get { return Owner.ShowLine; }
            // Stored on the owner as given, with no further check.
            set { Owner.ShowLine = value; }
        }

        [Browsable(false)]
        public override bool AllowReset
        {
            get
            {
                // The AllowReset value stored in the base is kept unchanged; only the grid row is
                // hidden.
                return base.AllowReset;
            }
            set
            {
                base.AllowReset = value;
            }
        }
    }
}
