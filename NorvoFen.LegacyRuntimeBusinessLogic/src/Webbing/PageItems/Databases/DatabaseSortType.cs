/*
 * Sort order choices: ascending, descending or manual; Ascending is zero and so the default.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases
{
	public enum DatabaseSortType
	{
		Ascending,
		Descending,
		Manually
	}
}
