using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	/// <summary>
	/// The property grid of a URL selection field: which kinds of target it offers.
	/// </summary>
	public class StyleFieldDefinitionUrlSelectPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		protected internal StyleFieldDefinitionUrlSelectPropertyGridProvider(WebStyleFieldDefinitionBase owner)
			: base(owner)
		{
		}

		[Browsable(false)] // for PropertyGrid browsing
		protected WebStyleFieldDefinitionUrlSelect Owner
		{
			get { return (WebStyleFieldDefinitionUrlSelect)base.Owner; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanSelectNoUrl",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectNoUrl
		{
			get { return Owner.CanSelectNoUrl; }
			set { Owner.CanSelectNoUrl = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanSelectPages",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectPages
		{
			get { return Owner.CanSelectPages; }
			set { Owner.CanSelectPages = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanSelectPageItems",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectPageItems
		{
			get { return Owner.CanSelectPageItems; }
			set { Owner.CanSelectPageItems = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanSelectFileAssets",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectFileAssets
		{
			get { return Owner.CanSelectFileAssets; }
			set { Owner.CanSelectFileAssets = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanSelectImageAssets",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanSelectImageAssets
		{
			get { return Owner.CanSelectImageAssets; }
			set { Owner.CanSelectImageAssets = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanEnterGenericUrl",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanEnterGenericUrl
		{
			get { return Owner.CanEnterGenericUrl; }
			set { Owner.CanEnterGenericUrl = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_CanEnterLinkTarget",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		public bool CanEnterLinkTarget
		{
			get { return Owner.CanEnterLinkTarget; }
			set { Owner.CanEnterLinkTarget = value; }
		}

		[LocalizableDisplayName(
			"Str_StyleFieldGridProvider_DisplayName_PlaceholderText",
			typeof(StyleFieldResources))]
		[LocalizableCategory(
			"Str_StyleFieldGridProvider_Category_Specific",
			typeof(StyleFieldResources))]
		public string PlaceholderText
		{
			get { return Owner.PlaceholderText; }
			set { Owner.PlaceholderText = value; }
		}
	}
}
