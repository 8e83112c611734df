/*
 * Exposes a link label field definition to a property grid. Two public properties pass the URL and
 * title straight through to the typed owner. Eight inherited settings are overridden only to hide
 * them with Browsable(false). No value is stored here: everything lives in the owner or the base
 * class.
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
	public class StyleFieldDefinitionPropertyGridProviderLinkLabel : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		/// <summary>
		/// Casts base.Owner on every access, so an owner of the wrong type is not rejected by the
		/// constructor but throws InvalidCastException when a property is first read or written.
		/// </summary>
		[Browsable(false)]
		private WebStyleFieldDefinitionLinkLabel Owner => (WebStyleFieldDefinitionLinkLabel) base.Owner;

		protected internal StyleFieldDefinitionPropertyGridProviderLinkLabel(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

        /// <summary>
        /// Reads and writes Owner.Url with no check or trimming here, so an edit in the grid
        /// changes the definition at once.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources)), LocalizableDisplayName("DisplayName_LinkLabelUrl", typeof(StyleFieldResources))]
		public string LinkLabelUrl
		{
			get { return Owner.Url; }
			set { Owner.Url = value; }
		}

        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources)), LocalizableDisplayName("DisplayName_LinkLabelTitle", typeof(StyleFieldResources))]
		public string LinkLabelTitle
		{
			get { return Owner.Title; }
			set { Owner.Title = value; }
		}

		#region unsupported

		/// <summary>
		/// Get and set only delegate to the base, so stored values and base behaviour are
		/// unchanged; the one added effect is Browsable(false), which keeps the grid from listing
		/// the property, and the same holds for each override below.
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

        #endregion
	}
}
