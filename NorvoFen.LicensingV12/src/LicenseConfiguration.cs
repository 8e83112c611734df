/*
 * Enums the licensing code keys on: host kind, feature identifiers that versions switch on or
 * limit, license key prefixes and product tiers. VersionFactory matches a key's prefix to
 * PrefixTypes by name and reads a license value under every FeatureTypes name, so renaming or
 * adding a member changes which prefixes and configuration keys are recognised.
 */
using System;
using System.ComponentModel;

namespace NorvoFen.LicensingV12
{
	[Flags]
	public enum AppHostKind
	{
		/// <summary>
		/// Producer is zero, the value of an unset AppHostKind; Unknown and ContentProducer share
		/// it and can't be told apart from it at run time.
		/// </summary>
		Producer = 0,

		Designer = 1,

		// Names that the hosts of 006 and 020 use.
		Unknown = Producer,

		ContentProducer = Producer
	}

	public enum FeatureTypes
	{
		None = 0,

		AddWatermark = 1,

		/// <summary>
		/// The description attribute is repeated on each field named for value 4, since an alias is
		/// its own field and a lookup by name sees only attributes written on it.
		/// </summary>
		[LocalizableDescription("FeatureTypes_LimitCountProjectFolders", typeof(Properties.Resources))]
		LimitCountProjectFolders = 4,

		HasTemplateEditor = 16,

		HasDatabaseStyles = 17,

		HasUserdefinedArticeStyles = 18,

		HasSpellChecker = 19,

		HasStatistics = 20,

		HasRenderAbilityMultipleTemplates = 21,

		HasDatabaseMover = 22,

		HasRssFeeds = 24,

		HasSitemaps = 23,

		HasRobotsTxt = 25,

		HasUrlRewrite = 32,

		HasTemplateMainMenu = 33,

		HasDynamicFileAssets = 34,

		CanUseOnlineObjects = 48,

		CanManageChangeLog = 49,

		CanManagePlugins = 50,

		CanManageFolders = 51,

		CanSendReceiveProject = 52,

		CanImportExistingProject = 53,

		CanChangeWebFolders = 55,

		CanChangeEncoding = 56,

		CanPrintWebsite = 57,

		IsNetworkCapable = 64,

		HasActiveDirectoryIntegration = 80,

		HasWorkflow = 81,

		HasUserManagement = 82,

		HasOnlineshop = 83,

		IsPortable = 84,

		HasOnlineCms = 85,

		LayoutsLevel1 = 96,

		LayoutsLevel2 = 97,

		HasCustomPageSettings = 144,

		Manufacturer = 153,

		UpgradesEnabled = 160,

		PROFESSIONAL_SimpleOnlinePublishing = 161,

		PROFESSIONAL_OnlinePublishing = 162,

		// Names that 006, 020 and 027 use for the features above.
		Freeware = AddWatermark,

		/// <summary>
		/// Each alias is also read as its own configuration name, so a value under PoweredByLink
		/// reaches AddWatermark.
		/// </summary>
		PoweredByLink = AddWatermark,

		[LocalizableDescription("FeatureTypes_LimitCountProjectFolders", typeof(Properties.Resources))]
		NumberOfFolders = LimitCountProjectFolders,

		[LocalizableDescription("FeatureTypes_LimitCountProjectFolders", typeof(Properties.Resources))]
		MaxProjectFolders = LimitCountProjectFolders,

		RenderMultipleProjects = HasRenderAbilityMultipleTemplates,

		RenderingWebbingProjectsWithMultipleTemplateProjects = HasRenderAbilityMultipleTemplates,

		Userhandling = HasUserManagement,

		User_management = HasUserManagement,

		OnlineShopUnlimited = HasOnlineshop,

		PortableInstallation = IsPortable,

		ContentProducer_FreeNonCommercialVersion = IsPortable,

		Level1 = LayoutsLevel1,

		LiteLight = LayoutsLevel1,

		ZetaSiteLib_ProductionMode_Layout_Std = LayoutsLevel1,

		Level2 = LayoutsLevel2,

		UpsellingLight = LayoutsLevel2,

		ZetaSiteLib_ProductionMode_Layout_Pro = LayoutsLevel2,

		PreviewServerBasisIsolatedPort = Manufacturer,

		PluginsAvailable = Manufacturer
	}

	public enum PrefixTypes
	{
		/// <summary>
		/// Unlicensed as a key prefix makes the factory return null.
		/// </summary>
		Unlicensed = 0,

		ZP12F = 1,

		ZP12X = 2,

		ZP12B = 3,

		ZP12T = 4,

		ZP12P = 5,

		ZP12L = 6,

		ZP12E = 7,

		ZP12M = 8,

		TE12X = 9,

		TE12M = 10,

		Individual = 11
	}

	public enum VersionTypes
	{
		Unlicensed = 1,

		Freeware = 2,

		Express = 3,

		Business = 4,

		Team = 5,

		Premium = 6,

		Professional = 8,

		Enterprise = 16,

		Manufacturer = 32,

		Individual = 153,

		// The name that 020's host uses.
		Complete_Immutable = Manufacturer
	}
}
