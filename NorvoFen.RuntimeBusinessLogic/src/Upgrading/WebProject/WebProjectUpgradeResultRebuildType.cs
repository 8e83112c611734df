/*
 * Whether an upgraded project needs nothing, a build or a rebuild.
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
	public enum WebProjectUpgradeResultRebuildType
	{
		None,
		Build,
		Rebuild,
	}
}
