/*
 * Presents a style group field definition in a property grid. Every property forwards to the owner
 * cast as WebStyleFieldDefinitionStyleGroup, so the provider holds no state and grid edits change
 * the field definition directly. Attributes choose each grid label and category by resource key
 * and give DefaultValue hints, while IsRequired and HideLabel are kept off the grid with
 * Browsable(false). LayoutHeightType is the only property that converts, turning the owner's pixel
 * flag into a two-way enum choice.
 */
using System.ComponentModel;
using System.Security.Permissions;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionStyleGroupPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderBase
	{
		#region ------------------------ constructors ------------------------
		/// <summary>
		/// The owner is taken as the base type and only cast when Owner is read, so a field
		/// definition of another type fails with InvalidCastException at the first property access.
		/// </summary>
		protected internal StyleFieldDefinitionStyleGroupPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner)
		{
		}
		#endregion

		#region ------------------------ special properties ------------------------
		/// <summary>
		/// gets or sets the label shown in the collapsed state
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_CollapsedDisplayName", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[DefaultValue("")]
		public string CollapsedDisplayName
		{
			// The raw collapsed label passes through as stored. DefaultValue("") only decides how
			// the grid shows an unchanged value and what Reset restores; it does not set the
			// owner's initial value.
			get
			{
				return Owner.RawCollapsedDisplayName;
			}
			set
			{
				Owner.RawCollapsedDisplayName = value;
			}
		}

		/// <summary>
		/// gets the owner of this instance
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionStyleGroup Owner
		{
			get
			{
				return (WebStyleFieldDefinitionStyleGroup)base.Owner;
			}
		}

		/// <summary>
		/// gets or sets a value that tells whether a value has to be provided or not
		/// </summary>
		[Browsable(false)]
		public override bool IsRequired
		{
			get
			{
				// The override changes no behaviour; its only effect is adding Browsable(false),
				// which removes the property from this provider's grid.
				return base.IsRequired;
			}
			set
			{
				base.IsRequired = value;
			}
		}

		/// <summary>
		/// gets or sets a value that tells whether the label is hidden
		/// </summary>
		[Browsable(false)]
		public override bool HideLabel
		{
			get
			{
				// Like IsRequired, this forwards to the base unchanged, with Browsable(false)
				// keeping it off the grid.
				return base.HideLabel;
			}
			set
			{
				base.HideLabel = value;
			}
		}

		/// <summary>
		/// gets or sets whether the height is given in lines or pixels
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_LayoutHeightType", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Layout", typeof(StyleFieldResources))]
		[DefaultValue(HeightType.Lines)]
		public HeightType LayoutHeightType
		{
			get
			{
				// Maps the owner's flag to the enum: true reads as Pixels, false as Lines.
				return Owner.TreatHeightAsPixel ? HeightType.Pixels : HeightType.Lines;
			}
			set
			{
				// Only Pixels sets the flag; Lines and any other HeightType value store false and
				// read back as Lines.
				Owner.TreatHeightAsPixel = value == HeightType.Pixels;
			}
		}

		/// <summary>
		/// gets or sets the popup width in pixels
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PopupWidth", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[DefaultValue(400)]
		public int PopupWidth
		{
			get
			{
				return Owner.PopupWidthInPixel;
			}
			set
			{
				Owner.PopupWidthInPixel = value;
			}
		}

		/// <summary>
		/// PopupWidth, PopupHeight, ShowAsPopup and PopupButtonWidth share the LayoutPopup
		/// category, so the grid groups them apart from the Layout properties.
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PopupHeight", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[DefaultValue(400)]
		public int PopupHeight
		{
			get
			{
				return Owner.PopupHeightInPixel;
			}
			set
			{
				Owner.PopupHeightInPixel = value;
			}
		}

		/// <summary>
		/// The default is written as 4d so the boxed default is a double. An int 4 would not Equal
		/// a double 4.0, and the grid would then treat the value as always changed.
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ExpandedHeight", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Layout", typeof(StyleFieldResources))]
		[DefaultValue(4d)]
		public double ExpandedHeight
		{
			get
			{
				return Owner.ExpandedHeight;
			}
			set
			{
				Owner.ExpandedHeight = value;
			}
		}

		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_InitiallyExpanded", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool InitiallyExpanded
		{
			get
			{
				return Owner.InitiallyExpanded;
			}
			set
			{
				Owner.InitiallyExpanded = value;
			}
		}

		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_ShowAsPopup", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool ShowAsPopup
		{
			get
			{
				return Owner.ShowAsPopup;
			}
			set
			{
				Owner.ShowAsPopup = value;
			}
		}

		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PopupButtonWidth", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_LayoutPopup", typeof(StyleFieldResources))]
		[DefaultValue(0)]
		public int PopupButtonWidth
		{
			get
			{
				// With a default of 0, a zero button width shows as unchanged in the grid. The
				// value is passed to the owner without any range check.
				return Owner.PopupButtonWidthInPixel;
			}
			set
			{
				Owner.PopupButtonWidthInPixel = value;
			}
		}
		#endregion
	}
}
