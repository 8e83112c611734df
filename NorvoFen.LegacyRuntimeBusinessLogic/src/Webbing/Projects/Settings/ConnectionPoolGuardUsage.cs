/*
 * Tri-state setting: Default is zero, with explicit True and False beside it.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public enum ConnectionPoolGuardUsage
	{
		Default,
		True,
		False
	}
}
