/*
 * Adapter classes that expose the settings of three kinds of style field definition in a property
 * grid under localized categories and display names. Each class takes its owner definition at
 * construction and hides a typed `Owner` property that casts the base owner. Every public property
 * reads and writes straight through that cast, so the grid edits the definition directly and the
 * adapter keeps no state of its own. The cast happens only when a property is accessed, so an
 * owner of the wrong type fails then, with an invalid cast, and not in the constructor.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	//+V12
	public class StyleFieldDefinitionSingleLinePropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region Constructor

		/// <summary>
		/// Because this constructor is protected internal, only code in this assembly or in derived
		/// classes can create the adapter, so the owner passed in is expected to be a single-line
		/// definition.
		/// </summary>
		protected internal StyleFieldDefinitionSingleLinePropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner) { }

		#endregion

		/// <summary>
		/// Marked non-browsable so the grid does not list the owner object itself next to its
		/// editable settings.
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionSingleLine Owner
		{
			get { return (WebStyleFieldDefinitionSingleLine) base.Owner; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_IsPassword", typeof(StyleFieldResources))]
		[DefaultValue(false), TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool IsPassword
		{
			get { return Owner.IsPassword; }
			set { Owner.IsPassword = value; }
		}

		/// <summary>
		/// Virtual, so a derived adapter can change how the limit is read or validated. The default
		/// of 0 only tells the grid which value counts as unchanged and what Reset goes back to. It
		/// does not set the owner's value.
		/// </summary>
		[LocalizableCategoryAttribute("Str_StyleFieldGridProvider_Category_Validation", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_MaxCharacters", typeof(StyleFieldResources))]
		[DefaultValue(0)]
		public virtual int MaxCharacters
		{
			get { return Owner.MaxCharacters; }
			set { Owner.MaxCharacters = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PlaceholderText", typeof(StyleFieldResources))]
		[DefaultValue("")]
		public string PlaceholderText
		{
			get { return Owner.PlaceholderText; }
			set { Owner.PlaceholderText = value; }
		}
	}

	//+V12
	public class StyleFieldDefinitionSingleLineUpDownPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region Constructor

		/// <summary>
		/// Only code in this assembly or in derived classes can create this adapter; its owner must
		/// be an up-down single-line definition.
		/// </summary>
		protected internal StyleFieldDefinitionSingleLineUpDownPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner) { }

		#endregion

		[Browsable(false)]
		protected WebStyleFieldDefinitionSingleLineUpDown Owner
		{
			get { return (WebStyleFieldDefinitionSingleLineUpDown) base.Owner; }
		}
		
		/// <summary>
		/// Neither bound has a DefaultValue attribute, so the grid has no default to reset it to.
		/// No check here makes sure the minimum stays at or below the maximum.
		/// </summary>
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_MinimumValue", typeof(StyleFieldResources))]
		public int MinimumValue
		{
			get { return Owner.MinimumValue; }
			set { Owner.MinimumValue = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_MaximumValue", typeof(StyleFieldResources))]
		public int MaximumValue
		{
			get { return Owner.MaximumValue; }
			set { Owner.MaximumValue = value; }
		}
	}

	//+V12
	public class StyleFieldDefinitionStyleGroupPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderBase
	{
		#region Constructor

		/// <summary>
		/// Derives from the plain provider base rather than the general-purpose one used by the
		/// other adapters here, so it gets only the settings that base exposes.
		/// </summary>
		protected internal StyleFieldDefinitionStyleGroupPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner) { }

		#endregion

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_CollapsedDisplayName", typeof(StyleFieldResources))]
		[DefaultValue("")]
		public string CollapsedDisplayName
		{
			// Works on the raw stored value, so the grid shows and saves exactly what was entered.
			get { return Owner.RawCollapsedDisplayName; }
			set { Owner.RawCollapsedDisplayName = value; }
		}

		[Browsable(false)]
		protected WebStyleFieldDefinitionStyleGroup Owner
		{
			get { return (WebStyleFieldDefinitionStyleGroup) base.Owner; }
		}

		/// <summary>
		/// Overridden only to hide the inherited setting from the grid. Reads and writes still go
		/// to the base implementation unchanged.
		/// </summary>
		[Browsable(false)]
		public override bool IsRequired
		{
			get { return base.IsRequired; }
			set { base.IsRequired = value; }
		}

		/// <summary>
		/// Hidden from the grid in the same way as IsRequired, while still passing through to the
		/// base.
		/// </summary>
		[Browsable(false)]
		public override bool HideLabel
		{
			get { return base.HideLabel; }
			set { base.HideLabel = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_LayoutHeightType", typeof(StyleFieldResources))]
		[DefaultValue(HeightType.Lines)]
		public HeightType LayoutHeightType
		{
			// Shows a stored boolean as a two-value choice. For example, a stored true reads as
			// Pixels.
			get { return Owner.TreatHeightAsPixel ? HeightType.Pixels : HeightType.Lines; }
			// Only Pixels stores true. Lines, or any other value cast to the enum, stores false
			// and so reads back as Lines.
			set { Owner.TreatHeightAsPixel = (value == HeightType.Pixels); }
		}

		/// <summary>
		/// The default of 400 only marks which value is unchanged for the grid and is what Reset
		/// returns to. The owner keeps its own initial width.
		/// </summary>
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PopupWidth", typeof(StyleFieldResources))]
		[DefaultValue(400)]
		public int PopupWidth
		{
			get { return Owner.PopupWidthInPixel; }
			set { Owner.PopupWidthInPixel = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PopupHeight", typeof(StyleFieldResources))]
		[DefaultValue(400)]
		public int PopupHeight
		{
			get { return Owner.PopupHeightInPixel; }
			set { Owner.PopupHeightInPixel = value; }
		}

		/// <summary>
		/// Given as a double so it can hold fractional heights. Whether it counts lines or pixels
		/// follows LayoutHeightType.
		/// </summary>
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Layout", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ExpandedHeight", typeof(StyleFieldResources))]
		[DefaultValue(4d)]
		public double ExpandedHeight
		{
			get { return Owner.ExpandedHeight; }
			set { Owner.ExpandedHeight = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_InitiallyExpanded", typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		public bool InitiallyExpanded
		{
			get { return Owner.InitiallyExpanded; }
			set { Owner.InitiallyExpanded = value; }
		}

		/// <summary>
		/// The popup size and button width are edited under the same popup layout category as this
		/// switch.
		/// </summary>
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ShowAsPopup", typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[DefaultValue(false)]
		public bool ShowAsPopup
		{
			get { return Owner.ShowAsPopup; }
			set { Owner.ShowAsPopup = value; }
		}

		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PopupButtonWidth", typeof(StyleFieldResources))]
		[DefaultValue(0)]
		public int PopupButtonWidth
		{
			get { return Owner.PopupButtonWidthInPixel; }
			set { Owner.PopupButtonWidthInPixel = value; }
		}

	}
}
