/*
 * Presents a link picker field definition in a property grid as seven localized boolean switches.
 * Each getter and setter forwards to the typed Owner, so the values live on the definition and the
 * sheet keeps no copy of them. Category and display names are looked up in StyleFieldResources,
 * and BooleanLocalizedConverter shows each value with a localized caption. The constructor passes
 * the owner to the single-line base.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
	/// <summary>
	/// Link picker sheet; each switch allows or blocks one kind of link target, and all of them
	/// default to true.
	/// </summary>
	public class StyleFieldDefinitionPropertyGridProviderUrlSelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
	{
		/// <summary>
		/// Casts the base owner to WebStyleFieldDefinitionUrlSelect on every access; a provider
		/// built over any other definition type throws InvalidCastException when a switch is first
		/// read or written. Browsable(false) keeps this property off the sheet.
		/// </summary>
		[Browsable(false)]
		private new WebStyleFieldDefinitionUrlSelect Owner => (WebStyleFieldDefinitionUrlSelect)base.Owner;
		/// <summary>
		/// With DefaultValue(true), clearing a switch marks it as changed in the grid and reset
		/// sets it back to true.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanSelectPages", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectPages
		{
			get
			{
				// Reads the definition directly, so the grid shows whatever the owner holds at
				// that moment, including values set outside this sheet.
				return Owner.CanSelectPages;
			}
			set
			{
				// Writes go straight to the definition with no checks, so a grid edit takes effect
				// at once.
				Owner.CanSelectPages = value;
			}
		}
		/// <summary>
		/// Controls whether leaving the link empty can be chosen in the picker.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanSelectNoUrl", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectNoUrl
		{
			get
			{
				return Owner.CanSelectNoUrl;
			}
			set
			{
				Owner.CanSelectNoUrl = value;
			}
		}
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanSelectPageItems", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectPageItems
		{
			get
			{
				return Owner.CanSelectPageItems;
			}
			set
			{
				Owner.CanSelectPageItems = value;
			}
		}
		/// <summary>
		/// File assets and image assets have separate switches, so one kind can be offered while
		/// the other is blocked.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanSelectFileAssets", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectFileAssets
		{
			get
			{
				return Owner.CanSelectFileAssets;
			}
			set
			{
				Owner.CanSelectFileAssets = value;
			}
		}
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanSelectImageAssets", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectImageAssets
		{
			get
			{
				return Owner.CanSelectImageAssets;
			}
			set
			{
				Owner.CanSelectImageAssets = value;
			}
		}
		/// <summary>
		/// Controls free typing of an address, as opposed to picking pages or assets.
		/// </summary>
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanEnterGenericUrl", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanEnterGenericUrl
		{
			get
			{
				return Owner.CanEnterGenericUrl;
			}
			set
			{
				Owner.CanEnterGenericUrl = value;
			}
		}
		[LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
		[LocalizableDisplayName("DisplayName_CanEnterLinkTarget", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanEnterLinkTarget
		{
			get
			{
				return Owner.CanEnterLinkTarget;
			}
			set
			{
				Owner.CanEnterLinkTarget = value;
			}
		}
		/// <summary>
		/// Accepts the base definition type; the concrete type is not checked here, only later
		/// through the Owner cast. Being protected internal, the provider can be created inside
		/// this assembly or by a derived provider.
		/// </summary>
		protected internal StyleFieldDefinitionPropertyGridProviderUrlSelect(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}
	}
}
