/*
 * Presents a web-service call field definition in the property grid, with Url as its only added
 * setting. Each property reads or writes the wrapped definition at the moment it is accessed, so
 * this class keeps no state beyond the owner held by the base class. The overrides in the
 * unsupported region hide inherited settings with Browsable(false) but still forward to the base,
 * so values already stored are kept.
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
	/// <summary>
	/// Adapter for web-service call fields. Only the service URL is editable, and all sizing,
	/// validation and user-facing text settings are hidden.
	/// </summary>
	public class StyleFieldDefinitionPropertyGridProviderSoapCall : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		/// <summary>
		/// The cast runs on every access. An owner of the wrong type therefore fails only when Url
		/// is first read or written, with an InvalidCastException.
		/// </summary>
		[Browsable(false)]
		private WebStyleFieldDefinitionSoapCall Owner => (WebStyleFieldDefinitionSoapCall) base.Owner;

		/// <summary>
		/// This constructor is public, unlike the sibling adapters, so the adapter can also be
		/// built outside this assembly.
		/// </summary>
		public StyleFieldDefinitionPropertyGridProviderSoapCall(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

        /// <summary>
        /// Null or empty strings pass straight through, and nothing here checks the address format.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_Url", typeof(StyleFieldResources))]
		public string Url
		{
			// Both accessors forward to the typed owner, so a grid edit lands on the definition at
			// once with no buffering in this adapter.
			get { return Owner.Url; }
			set { Owner.Url = value; }
		}


		#region unsupported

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

		/// <summary>
		/// With DefaultValue hidden, no starting text can be set for this field through the grid.
		/// </summary>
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
		/// Height, Width and LayoutHeightType are hidden from the grid. The stored values still
		/// pass through to the base class.
		/// </summary>
		[Browsable(false)]
		public override double Height
		{
			get { return base.Height; }
			set { base.Height = value; }
		}

		[Browsable(false)]
		public override double Width
		{
			get { return base.Width; }
			set { base.Width = value; }
		}

		[Browsable(false)]
		public override HeightType LayoutHeightType
		{
			get { return base.LayoutHeightType; }
			set { base.LayoutHeightType = value; }
		}

		/// <summary>
		/// UserInfoText is hidden too. Among the single-line adapters here, only this one removes
		/// it.
		/// </summary>
		[Browsable(false)]
		public override string UserInfoText
		{
			get { return base.UserInfoText; }
			set { base.UserInfoText = value; }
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
