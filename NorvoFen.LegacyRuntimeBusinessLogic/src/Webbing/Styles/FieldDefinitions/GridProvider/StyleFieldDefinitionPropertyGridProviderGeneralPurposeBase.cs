/*
 * Extends the base grid provider with the entries shared by general-purpose style field types:
 * empty-value and info texts, the default value, validation settings and layout sizing. As in the
 * base class, every property reads and writes the field definition held in Owner, so the provider
 * keeps no state. The attributes only control how the grid labels, groups, edits and resets each
 * entry. The one translation happens in LayoutHeightType, which maps the owner's boolean pixel
 * flag to a HeightType choice. Field-type-specific providers derive from this class and add their
 * own entries.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using System.ComponentModel.Design;
using System.Drawing.Design;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase : StyleFieldDefinitionPropertyGridProviderBase
	{
		#region Constructors and destructors

		/// <summary>
		/// Only forwards the owner to the base class, where it is stored in Owner. This class adds
		/// no fields.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		#endregion

		#region Browseable Properties on PropertyGrid

		// Categories are: "Str_StyleFieldGridProvider_Category_Standard", "Str_StyleFieldGridProvider_Category_Layout", 
		// "Str_StyleFieldGridProvider_Category_Validation", "Str_StyleFieldGridProvider_Category_Values", "Str_StyleFieldGridProvider_Category_Specific"
		
		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_EmptyValueText",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string EmptyValueText
		{
			// The multiline editor lets the grid accept text with line breaks. The text is handed
			// to the owner exactly as entered.
			get { return Owner.EmptyValueText; }
			set { Owner.EmptyValueText = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_IgnoreForSimilarComparison",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool IgnoreForSimilarComparison
		{
			get { return Owner.IgnoreForSimilarComparison; }
			set { Owner.IgnoreForSimilarComparison = value; }
		}


		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_DefaultValue",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Values",
			typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string DefaultValue
		{
			// This is kept as a plain string on the owner, and the grid passes it through without
			// parsing it against the field type.
			get { return Owner.DefaultValue; }
			set { Owner.DefaultValue = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_ValidationExpression",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Validation",
			typeof(StyleFieldResources))]
		[DefaultValue("")]
		public string ValidationExpression
		{
			// The provider does not check that the expression is well formed, so any string typed
			// in the grid reaches the owner.
			get { return Owner.ValidationExpression; }
			set { Owner.ValidationExpression = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_ValidationFlags",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Validation",
			typeof(StyleFieldResources))]
		[DefaultValue("")]
		public string ValidationFlags
		{
			get { return Owner.ValidationFlags; }
			set { Owner.ValidationFlags = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_ValidationHelpText",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Validation",
			typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string ValidationHelpText
		{
			get { return Owner.ValidationHelpText; }
			set { Owner.ValidationHelpText = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_UserInfoText",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Standard",
			typeof(StyleFieldResources))]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[DefaultValue("")]
		public string UserInfoText
		{
			get { return Owner.UserInfoText; }
			set { Owner.UserInfoText = value; }
		}


		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_LayoutHeightType",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Layout",
			typeof(StyleFieldResources))]
		[DefaultValue(HeightType.Lines)]
		public HeightType LayoutHeightType
		{
			get
			{
				// True on the owner maps to Pixels and false maps to Lines, so an owner with the
				// flag cleared matches the grid default of Lines.
				if (Owner.TreatHeightAsPixel)
				{
					return HeightType.Pixels;
				}
				else
				{
					return HeightType.Lines;
				}
			}
			set
			{
				// Any value other than Pixels clears the flag. For example, choosing Pixels and
				// then Lines sets TreatHeightAsPixel to true and then back to false.
				Owner.TreatHeightAsPixel = value == HeightType.Pixels;
			}
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_Height",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Layout",
			typeof(StyleFieldResources))]
		[DefaultValue(0.0)]
		public virtual double Height
		{
			// The grid's Height is the owner's InitialHeight. Whether the number is read as lines
			// or pixels is chosen by LayoutHeightType, not stored with the number.
			get { return Owner.InitialHeight; }
			set { Owner.InitialHeight = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_Width",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Layout",
			typeof(StyleFieldResources))]
		[DefaultValue( 1.0 )]
		public double Width
		{
			// DefaultValue(1.0) marks 1.0 as the reset value. The provider itself passes any
			// number through, zero and negative values included.
			get { return Owner.Width; }
			set { Owner.Width = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_TreatAsSingleLine",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Layout",
			typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public virtual bool TreatAsSingleLine
		{
			// This flag is virtual, like Height and IsInvisible, so derived providers can change
			// how these layout values reach the owner.
			get { return Owner.TreatAsSingleLine; }
			set { Owner.TreatAsSingleLine = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_IsInvisible",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Layout",
			typeof(StyleFieldResources))]
		[DefaultValue(false)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public virtual bool IsInvisible
		{
			// Reads and writes the owner's IsInvisible directly. DefaultValue(false) lets the grid
			// mark true as changed and reset it to false.
			get { return Owner.IsInvisible; }
			set { Owner.IsInvisible = value; }
		}
		#endregion Localized Properties on PropertyGrid
	}
}
