/*
 * Which directory entries to import: all, only the selected ones, or all but the selected ones.
 */
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;

public enum ActiveDirectoryImportMode
{
	All, // 0

	IncludeSelected,

	ExcludeSelected
}
