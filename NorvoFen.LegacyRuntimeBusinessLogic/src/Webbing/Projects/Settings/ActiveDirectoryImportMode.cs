/*
 * Chooses importing everything, only the selected entries, or everything except the selected ones.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings
{
	public enum ActiveDirectoryImportMode
	{
		All,
		IncludeSelected,
		ExcludeSelected
	}
}
