/*
 * Puts a label style field definition into the single-line property grid. It exposes the owner's
 * title and hides eight inherited settings: search index, required flags, default value,
 * validation and reset. The hiding overrides only call the base, so what is stored stays the same.
 * The class is sealed and its constructor is internal, so only this assembly can create it and
 * nothing can derive from it.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public sealed class StyleFieldDefinitionPropertyGridProviderLabel : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        internal StyleFieldDefinitionPropertyGridProviderLabel(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the label type so LabelTitle reaches its Title. Passing
        /// another definition type makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionLabel Owner
        {
            get
            {
                return (WebStyleFieldDefinitionLabel) base.Owner;
            }
        }

        /// <summary>
        /// Shown as LabelTitle but read from and written to the owner's Title, with no change to
        /// the value.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_LabelTitle", typeof(StyleFieldResources))]
        public string LabelTitle
        {
            get { return Owner.Title; }
            set { Owner.Title = value; }
        }

        /// <summary>
        /// This override and the seven below only call the base. Browsable(false) hides each
        /// inherited setting from the grid without changing its stored value or behaviour.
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

        /// <summary>
        /// Unlike the info-icon provider, this one also hides AllowReset, again only calling the
        /// base.
        /// </summary>
        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }
    }
}
