/*
 * Whether global or local folders come first; GlobalFirst is the default.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

public enum FolderSortOrder
{
    GlobalFirst, LocalFirst
}
