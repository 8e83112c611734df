/*
 * Puts an info-icon style field definition into the single-line property grid. It exposes the
 * owner's title and hides seven inherited settings: search index, the required flags, default
 * value and validation. The hiding overrides only call the base, so stored values stay as they
 * are. AllowReset is not overridden here and keeps whatever visibility the base gives it.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderInfoIcon :
        StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderInfoIcon(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the info-icon type so LabelTitle reaches its Title. Another
        /// owner type makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionInfoIcon Owner
        {
            get
            {
                return (WebStyleFieldDefinitionInfoIcon) base.Owner;
            }
        }

        /// <summary>
        /// Shown in the grid as LabelTitle but stored in the owner's Title. Code reading Title sees
        /// what is entered here.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_LabelTitle", typeof(StyleFieldResources))]
        public string LabelTitle
        {
            get { return Owner.Title; }
            set { Owner.Title = value; }
        }

        /// <summary>
        /// This override and the six below only call the base. Browsable(false) hides each
        /// inherited setting from the grid while its stored value and behaviour stay the same.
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
    }
}
