/*
 * Severity of an upgrade result entry, error, warning or info, with display text from upgrading
 * resource keys.
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
	public enum WebProjectUpgradeResultEntryType
	{
		[LocalizableDescription("EntryType_Error", typeof(UpgradingResources))]
		Error,

		[LocalizableDescription("EntryType_Warning", typeof(UpgradingResources))]
		Warning,

		[LocalizableDescription("EntryType_Info", typeof(UpgradingResources))]
		Info
	}
}
