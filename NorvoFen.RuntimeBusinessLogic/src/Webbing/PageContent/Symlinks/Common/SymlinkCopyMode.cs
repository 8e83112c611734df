/*
 * Flags for what a symlink copy takes over; Everything = 3 equals Content | OrderPositionAndCo.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Common;

[Flags]
public enum SymlinkCopyMode
{
	Content = 1,
	OrderPositionAndCo = 2,
	Everything = 3
}
