/*
 * Builds the Version that a license key unlocks. CreateVersionConfiguration reads the key's
 * prefix, picks a tier and host kind, and hands off to CreateVersionConfig for producer tiers or
 * CreateVersionConfigurationDesigner for the designer tier. Each of these presets the tier's
 * features and then applies per-feature values carried in the license. Freeware and Business each
 * start from the Express preset, and every tier above Business starts from the one below it, so a
 * feature set lower down is also set further up.
 */
using System;
using System.ComponentModel;

namespace NorvoFen.LicensingV12
{
	internal class VersionFactory
	{
		public Version CreateVersionConfiguration(LicenseKeyer licenseKeyer)
		{
			Version version = null;

			// A null keyer, an empty key or a key that IsKeyValid rejects all give Unlicensed with
			// the Designer host kind.
			if (licenseKeyer != null && !string.IsNullOrEmpty(licenseKeyer.GetKey()) && licenseKeyer.IsKeyValid(licenseKeyer.GetKey()))
			{
				PrefixTypes prefix;

				// IsDefined with a string matches member names only, case-sensitively, so a
				// numeric prefix such as "3" is not taken as ZP12B but falls to Individual, as
				// does any unknown prefix.
				if (Enum.IsDefined(typeof(PrefixTypes), licenseKeyer.GetKeyPrefixString()))
				{
					prefix = (PrefixTypes)Enum.Parse(typeof(PrefixTypes), licenseKeyer.GetKeyPrefixString());
				}
				else
				{
					prefix = PrefixTypes.Individual;
				}

				switch (prefix)
				{
					// An Unlicensed prefix leaves version null, so the caller receives null here
					// rather than an Unlicensed Version.
					case PrefixTypes.Unlicensed:
						break;

					case PrefixTypes.ZP12F:
						version = CreateVersionConfig(VersionTypes.Freeware, licenseKeyer);
						break;

					case PrefixTypes.ZP12X:
						version = CreateVersionConfig(VersionTypes.Express, licenseKeyer);
						break;

					case PrefixTypes.ZP12B:
						version = CreateVersionConfig(VersionTypes.Business, licenseKeyer);
						break;

					case PrefixTypes.ZP12T:
						version = CreateVersionConfig(VersionTypes.Team, licenseKeyer);
						break;

					case PrefixTypes.ZP12P:
						version = CreateVersionConfig(VersionTypes.Premium, licenseKeyer);
						break;

					case PrefixTypes.ZP12L:
						version = CreateVersionConfig(VersionTypes.Professional, licenseKeyer);
						break;

					case PrefixTypes.ZP12E:
						version = CreateVersionConfig(VersionTypes.Enterprise, licenseKeyer);
						break;

					case PrefixTypes.ZP12M:
						version = CreateVersionConfig(VersionTypes.Manufacturer, licenseKeyer);
						break;

					case PrefixTypes.Individual:
						version = CreateVersionConfig(VersionTypes.Individual, licenseKeyer);
						break;

					// TE12X is the only prefix routed to the designer builder; TE12M has no case
					// and reaches the default.
					case PrefixTypes.TE12X:
						version = CreateVersionConfigurationDesigner(VersionTypes.Express, licenseKeyer);
						break;

					default:
						version = new Version(VersionTypes.Unlicensed, AppHostKind.Designer);
						break;
				}
			}
			else
			{
				version = new Version(VersionTypes.Unlicensed, AppHostKind.Designer);
			}

			return version;
		}

		/// <summary>
		/// Starts from a Producer Version of the given tier and runs its preset; Individual instead
		/// gets a Version built from the raw prefix string with no preset features. Unlicensed and
		/// any other value throw, though CreateVersionConfiguration never passes Unlicensed here.
		/// License overrides run last, after the preset.
		/// </summary>
		private static Version CreateVersionConfig(VersionTypes versionType, LicenseKeyer keyer)
		{
			Version version = new Version(versionType, AppHostKind.Producer);

			switch (versionType)
			{
				case VersionTypes.Freeware:
					SetFeaturesProducerFreeware(version);
					break;

				case VersionTypes.Express:
					SetFeaturesProducerExpress(version);
					break;

				case VersionTypes.Business:
					SetFeaturesProducerBusiness(version);
					break;

				case VersionTypes.Team:
					SetFeaturesProducerTeam(version);
					break;

				case VersionTypes.Premium:
					SetFeaturesProducerPremium(version);
					break;

				case VersionTypes.Professional:
					SetFeaturesProducerProfessional(version);
					break;

				case VersionTypes.Enterprise:
					SetFeaturesProducerEnterprise(version);
					break;

				case VersionTypes.Manufacturer:
					SetFeaturesProducerManufacturer(version);
					break;

				case VersionTypes.Individual:
					version = new Version(versionType, keyer.GetKeyPrefixString(), AppHostKind.Producer);
					break;

				default:
					throw new ArgumentOutOfRangeException("versionType");
			}

			SetFeatureOverridesFromLicense(version, keyer);

			return version;
		}

		/// <summary>
		/// Same shape for the Designer host kind; only Freeware, Express, Manufacturer and
		/// Individual are handled, and the sole caller passes Express.
		/// </summary>
		private static Version CreateVersionConfigurationDesigner(VersionTypes versionType, LicenseKeyer keyer)
		{
			Version version = new Version(versionType, AppHostKind.Designer);

			switch (versionType)
			{
				case VersionTypes.Freeware:
					SetFeaturesDesignerFreeware(version);
					break;

				case VersionTypes.Express:
					SetFeaturesDesignerExpress(version);
					break;

				case VersionTypes.Manufacturer:
					SetFeaturesDesignerManufacturer(version);
					break;

				case VersionTypes.Individual:
					version = new Version(versionType, keyer.GetKeyPrefixString(), AppHostKind.Designer);
					break;

				default:
					throw new ArgumentOutOfRangeException("versionType");
			}

			SetFeatureOverridesFromLicense(version, keyer);

			return version;
		}

		/// <summary>
		/// Asks the license for a value under every FeatureTypes name, aliases included, so
		/// NumberOfFolders and MaxProjectFolders are read as well as LimitCountProjectFolders. A
		/// value of "5" becomes SetFeature(LimitCountProjectFolders, 5), a non-numeric value such
		/// as "yes" sets the feature with no limit, and a null or empty value is skipped, so this
		/// pass can add or change features but never calls anything to remove one.
		/// </summary>
		private static void SetFeatureOverridesFromLicense(Version version, LicenseKeyer licenseKeyer)
		{
			foreach (string type in Enum.GetNames(typeof(FeatureTypes)))
			{
				string value = licenseKeyer.GetConfigurationValue(type);

				if (!string.IsNullOrEmpty(value))
				{
					int limitOrValue;

					if (int.TryParse(value, out limitOrValue))
					{
						// Enum.Parse maps an alias name to the value it shares, so several names
						// can reach the same feature in one pass.
						version.SetFeature((FeatureTypes)Enum.Parse(typeof(FeatureTypes), type), limitOrValue);
					}
					else
					{
						version.SetFeature((FeatureTypes)Enum.Parse(typeof(FeatureTypes), type));
					}
				}
			}
		}

		#region Features Version Producer

		private static void SetFeaturesProducerFreeware(Version version)
		{
			version.SetFeature(FeatureTypes.AddWatermark);
			SetFeaturesProducerExpress(version);
		}

		private static void SetFeaturesProducerExpress(Version version)
		{
			version.SetFeature(FeatureTypes.LimitCountProjectFolders, 1);
			version.SetFeature(FeatureTypes.HasSpellChecker);

			version.SetFeature(FeatureTypes.CanUseOnlineObjects);
			version.SetFeature(FeatureTypes.HasCustomPageSettings);

			version.SetFeature(FeatureTypes.HasRssFeeds);
			version.SetFeature(FeatureTypes.HasSitemaps);
			version.SetFeature(FeatureTypes.HasRobotsTxt);
			version.SetFeature(FeatureTypes.HasUrlRewrite);

			version.SetFeature(FeatureTypes.CanSendReceiveProject);
			version.SetFeature(FeatureTypes.LayoutsLevel1);
		}

		private static void SetFeaturesProducerBusiness(Version version)
		{
			SetFeaturesProducerExpress(version);

			// Business, Team and Premium each call SetFeature for LimitCountProjectFolders again
			// after the lower tier's preset: 1 for Business and Team, int.MaxValue for Premium and
			// every tier built on it.
			version.SetFeature(FeatureTypes.LimitCountProjectFolders, 1);

			version.SetFeature(FeatureTypes.HasOnlineshop);
			version.SetFeature(FeatureTypes.HasDatabaseMover);
			version.SetFeature(FeatureTypes.HasOnlineCms);

			version.SetFeature(FeatureTypes.CanChangeWebFolders);

			version.SetFeature(FeatureTypes.LayoutsLevel2);

			version.SetFeature(FeatureTypes.CanPrintWebsite);
		}

		private static void SetFeaturesProducerTeam(Version version)
		{
			SetFeaturesProducerBusiness(version);

			version.SetFeature(FeatureTypes.LimitCountProjectFolders, 1);

			version.SetFeature(FeatureTypes.IsPortable);
			version.SetFeature(FeatureTypes.IsNetworkCapable);

			version.SetFeature(FeatureTypes.HasUserManagement);
			version.SetFeature(FeatureTypes.HasUserdefinedArticeStyles);

			version.SetFeature(FeatureTypes.HasActiveDirectoryIntegration);
			version.SetFeature(FeatureTypes.CanImportExistingProject);

			version.SetFeature(FeatureTypes.CanManageChangeLog);
			version.SetFeature(FeatureTypes.CanManageFolders);

			version.SetFeature(FeatureTypes.HasStatistics);

			version.SetFeature(FeatureTypes.HasTemplateMainMenu);
			version.SetFeature(FeatureTypes.HasDynamicFileAssets);
		}

		private static void SetFeaturesProducerPremium(Version version)
		{
			SetFeaturesProducerTeam(version);

			version.SetFeature(FeatureTypes.LimitCountProjectFolders, int.MaxValue);
		}

		/// <summary>
		/// Professional adds nothing of its own; it runs the Premium preset unchanged.
		/// </summary>
		private static void SetFeaturesProducerProfessional(Version version)
		{
			SetFeaturesProducerPremium(version);
		}

		private static void SetFeaturesProducerEnterprise(Version version)
		{
			SetFeaturesProducerProfessional(version);

			version.SetFeature(FeatureTypes.HasDatabaseStyles);

			version.SetFeature(FeatureTypes.HasRenderAbilityMultipleTemplates);

			version.SetFeature(FeatureTypes.HasWorkflow);
			version.SetFeature(FeatureTypes.CanManagePlugins);
			version.SetFeature(FeatureTypes.CanChangeEncoding);
		}

		private static void SetFeaturesProducerManufacturer(Version version)
		{
			SetFeaturesProducerEnterprise(version);

			version.SetFeature(FeatureTypes.HasTemplateEditor);
			version.SetFeature(FeatureTypes.Manufacturer);
		}

		#endregion

		#region Features Version Designer

		/// <summary>
		/// Designer Freeware and Express presets are identical, each setting only
		/// HasTemplateEditor; Manufacturer adds the Manufacturer feature.
		/// </summary>
		private static void SetFeaturesDesignerFreeware(Version version)
		{
			version.SetFeature(FeatureTypes.HasTemplateEditor);
		}

		private static void SetFeaturesDesignerExpress(Version version)
		{
			version.SetFeature(FeatureTypes.HasTemplateEditor);
		}

		private static void SetFeaturesDesignerManufacturer(Version version)
		{
			version.SetFeature(FeatureTypes.HasTemplateEditor);
			version.SetFeature(FeatureTypes.Manufacturer);
		}

		#endregion
	}
}
