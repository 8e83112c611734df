/*
 * Exposes a numeric up-down field definition to a property grid. MinimumValue and MaximumValue
 * pass straight through to the typed owner. Six inherited settings are hidden: the three
 * validation properties, search indexing and both required flags. The hidden properties still
 * forward to the base, so their values are kept.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderSingleLineUpDown : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {

        /// <summary>
        /// Cast from base.Owner on every access, so a mismatched owner passed to the constructor
        /// shows up here as InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionSingleLineUpDown Owner => (WebStyleFieldDefinitionSingleLineUpDown) base.Owner;

        protected internal StyleFieldDefinitionPropertyGridProviderSingleLineUpDown(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Written to the owner as entered and not compared with MaximumValue here, so the grid
        /// accepts a minimum of 10 with a maximum of 5 unless the owner rejects it.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_MinimumValue", typeof(StyleFieldResources))]
        public int MinimumValue
        {
            get { return Owner.MinimumValue; }
            set { Owner.MinimumValue = value; }
        }

        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_MaximumValue", typeof(StyleFieldResources))]
        public int MaximumValue
        {
            get { return Owner.MaximumValue; }
            set { Owner.MaximumValue = value; }
        }

        #region unsupported


        /// <summary>
        /// Forwards to the base unchanged; Browsable(false) is the only difference and removes the
        /// property from the grid.
        /// </summary>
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
		public override bool IncludeInSearchIndex
		{
			get { return base.IncludeInSearchIndex; }
			set { base.IncludeInSearchIndex = value; }
		}

		[Browsable(false)]
		public override bool IsRequiredOnlyWhenHeadlineIsEmpty
		{
			get { return base.IsRequiredOnlyWhenHeadlineIsEmpty; }
			set { base.IsRequiredOnlyWhenHeadlineIsEmpty = value; }
		}

		/// <summary>
		/// IsRequired is hidden as well, while AllowReset and DefaultValue stay visible for this
		/// field type.
		/// </summary>
		[Browsable(false)]
		public override bool IsRequired
		{
			get { return base.IsRequired; }
			set { base.IsRequired = value; }
		}


		#endregion
	}
}
