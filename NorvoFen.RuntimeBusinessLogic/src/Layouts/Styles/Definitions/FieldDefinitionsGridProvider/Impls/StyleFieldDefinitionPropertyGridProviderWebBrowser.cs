/*
 * Property-grid provider for web-browser field definitions. It adds an initial URL and an
 * online-module event switch, both forwarded to the owning WebStyleFieldDefinitionWebBrowser. It
 * hides eight inherited settings: search indexing, both required flags, default value, validation
 * expression, flags, help text and reset. Each hidden one is overridden with Browsable(false) and
 * still passes get and set to the base class.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	public class StyleFieldDefinitionPropertyGridProviderWebBrowser : StyleFieldDefinitionPropertyGridProviderBaseMultiLine
	{
		/// <summary>
		/// Cast on each access; a non-browser owner throws InvalidCastException when either browser
		/// property is used.
		/// </summary>
		[Browsable(false)]
		private new WebStyleFieldDefinitionWebBrowser Owner => (WebStyleFieldDefinitionWebBrowser)base.Owner;
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_RawInitialUrl", typeof(StyleFieldResources))]
		public string RawInitialUrl
		{
			get
			{
				return Owner.RawInitialUrl;
			}
			set
			{
				Owner.RawInitialUrl = value;
			}
		}
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_SendOnlineModuleEvents", typeof(StyleFieldResources))]
		[DefaultValue(false)]
		public bool SendOnlineModuleEvents
		{
			get
			{
				return Owner.SendOnlineModuleEvents;
			}
			set
			{
				Owner.SendOnlineModuleEvents = value;
			}
		}
		/// <summary>
		/// From here on, each override hides an inherited setting without changing its value
		/// handling.
		/// </summary>
		[Browsable(false)]
		public override bool IncludeInSearchIndex
		{
			get
			{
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
		/// <summary>
		/// The default value stays readable and writable in code even though the grid no longer
		/// lists it.
		/// </summary>
		[Browsable(false)]
		public override string DefaultValue
		{
			get
			{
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
		/// <summary>
		/// The reset switch is hidden the same way.
		/// </summary>
		[Browsable(false)]
		public override bool AllowReset
		{
			get
			{
				return base.AllowReset;
			}
			set
			{
				base.AllowReset = value;
			}
		}
		/// <summary>
		/// Protected internal constructor; the owner goes to the multi-line base and must be a
		/// browser definition for Owner to work.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderWebBrowser(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
